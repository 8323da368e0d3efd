// Stand-in for the host's platform base class (DeviceExtensionBase) and the platform interfaces
// that GSI2Platform implements. It creates the stand-in device and does what the host does around
// it: device properties, connection, measurement and calibration states, events and variable
// descriptions. Not the host's code: written from how src/ calls it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk;
using torneTec.ControlDesk.Devices.VariableDescription;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Util;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Common.Resources;

namespace torneTec.InterfaceDefinitions.PlatformManagement.Util
{
    public enum PlatformInformation { MemorySegmentsAreSupported, SupportsQuickStart }

    public enum WizardPurpose { Configure, Calibrate, Measure }
}

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    public enum PfmPlatformType { GSI2 }

    public interface IMeasurementEventArgs
    {
        double Timestamp { get; }
    }

    public class MeasurementEventArgs : EventArgs, IMeasurementEventArgs
    {
        public MeasurementEventArgs(double timestamp)
        {
            Timestamp = timestamp;
        }

        public double Timestamp { get; }
    }

    public delegate void MeasurementEventHandler(object sender, IMeasurementEventArgs args);

    public interface IPlatformCalibration
    {
        void CopyWorkingPageToReferencePage();
        void CopyReferencePageToWorkingPage();
        void ActivateDataPageFreezing();
    }

    public interface IPlatformMeasurement
    {
        void PrepareECUForQuickStart();
        void ClearQuickStartConfiguration();
    }

    public interface IConnectionEvents
    {
        event EventHandler<EventArgs> PlatformConnected;
        event EventHandler<EventArgs> PlatformDisconnected;
        event EventHandler<EventArgs> PlatformPlugged;
        event EventHandler<EventArgs> PlatformUnplugged;
    }

    public interface ICalibrationEvents
    {
        event EventHandler<EventArgs> PlatformOnlineCalibrationStarted;
        event EventHandler<EventArgs> PlatformOnlineCalibrationStarting;
        event EventHandler<EventArgs> PlatformOnlineCalibrationStartingFailed;
        event EventHandler<EventArgs> PlatformOnlineCalibrationStopped;
    }

    public interface IMeasurementEvents
    {
        event EventHandler<EventArgs> PlatformMeasurementDataLost;
        event EventHandler<EventArgs> PlatformMeasurementStarted;
        event EventHandler<EventArgs> PlatformMeasurementStarting;
        event EventHandler<EventArgs> PlatformMeasurementStartingFailed;
        event EventHandler<EventArgs> PlatformMeasurementStopped;
        event MeasurementEventHandler PlatformMeasurementDataLossDetected;
    }

    public interface IConnectionDeviceEvents
    {
        int OnPlatformConnected();
        int OnPlatformDisconnected();
        int OnPlatformPlugged();
        int OnPlatformUnplugged();
    }

    public interface ICalibrationDeviceEvents
    {
        int OnPlatformOnlineCalibrationStarted();
        int OnPlatformOnlineCalibrationStarting();
        int OnPlatformOnlineCalibrationStartingFailed();
        int OnPlatformOnlineCalibrationStopped();
    }

    public interface IMeasurementDeviceEvents
    {
        int OnPlatformMeasurementDataLost();
        int OnPlatformMeasurementStarted();
        int OnPlatformMeasurementStarting();
        int OnPlatformMeasurementStartingFailed();
        int OnPlatformMeasurementStopped();
        int OnPlatformMeasurementBufferOverflowDetected(double timestamp);
    }

    public interface IPlatformSyncGroupMember
    {
        bool HasMasterReferenceClock { get; }
        bool UseSimTimestamps { set; }
        bool SyncGroupMaster { get; set; }
        bool SyncGroupMember { get; set; }
        bool UseTimeStampRounding { get; set; }
        void enableMasterReferenceClock(object masterReferenceClock);
        void disableMasterReferenceClock();
        object getReferenceClock();
    }
}

namespace torneTec.PlatformObjects
{
    /// <summary>Module numbers and name under which a platform reports its messages.</summary>
    public class MessageWrapper
    {
        public MessageWrapper(int mainModuleNumber, int subModuleNumber, string moduleName)
        {
            MainModuleNumber = mainModuleNumber;
            SubModuleNumber = subModuleNumber;
            ModuleName = moduleName;
        }

        public int MainModuleNumber { get; }
        public int SubModuleNumber { get; }
        public string ModuleName { get; }
    }

    /// <summary>The host's base of a device extension's platform.</summary>
    public abstract class DeviceExtensionBase
    {
        /// <summary>The host's own module number for platform messages.</summary>
        public const int PlatformMainModuleNumber = 300;

        private static int platformCount;

        private readonly GSI2Device device = new GSI2Device();
        private readonly Dictionary<string, IVDVariableDescription> variableDescriptions = new Dictionary<string, IVDVariableDescription>();
        private string ecuImageFullPath = string.Empty;
        private MessageWrapper messageWrapper;

        protected DeviceExtensionBase()
        {
            int number = System.Threading.Interlocked.Increment(ref platformCount);
            Name = "Platform_" + number;
            UniqueName = Name;
            device.PropertyChanged += name => OnSingleDevicePropertyChanged(name);
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        [Browsable(false)]
        public _Device Device
        {
            get { return device; }
        }

        [Browsable(false)]
        public object PoInternalInterfaces
        {
            get { return device; }
        }

        [Browsable(false)]
        public bool IsAutomated
        {
            get { return AutomationFlag.IsAutomated; }
        }

        [Browsable(false)]
        public MessageWrapper MessageWrapper
        {
            get
            {
                if (messageWrapper == null)
                {
                    messageWrapper = new MessageWrapper(PlatformMainModuleNumber, GetSubModuleNumber(), ProvidedPlatformType + " " + GetDeviceGuid().ToString("B"));
                }
                return messageWrapper;
            }
        }

        public string Name { get; set; }

        [Browsable(false)]
        public string UniqueName { get; }

        public virtual string DisplayName
        {
            get { return Name; }
        }

        public PlatformType Type
        {
            get { return PlatformType.GSI2; }
        }

        public virtual string TypeInternal
        {
            get { return ProvidedPlatformType.ToString(); }
        }

        public abstract PfmPlatformType ProvidedPlatformType { get; }

        [Browsable(false)]
        public Capabilities Capabilities
        {
            get { return Capabilities.Measurement | Capabilities.Calibration; }
        }

        [Browsable(false)]
        public bool IsAssignable
        {
            get { return ConnectionState == ConnectionState.Disconnected; }
        }

        public ConnectionState ConnectionState { get; private set; } = ConnectionState.Disconnected;

        public MeasurementState MeasurementState { get; private set; } = MeasurementState.Stopped;

        public PlatformCalibrationState CalibrationState { get; private set; } = PlatformCalibrationState.Offline;

        [Browsable(false)]
        public PlatformProposedCalibrationState ProposedCalibrationState
        {
            get { return (PlatformProposedCalibrationState)CalibrationState; }
        }

        public PlugState PlugState
        {
            get { return ConnectionState == ConnectionState.Connected ? PlugState.Plugged : PlugState.Unplugged; }
        }

        public virtual PageConcept PageConcept
        {
            get { return device.PageConcept; }
        }

        public virtual string EPK_A2L { get { return string.Empty; } }

        public virtual string EPK_ECU { get { return string.Empty; } }

        public virtual string EPK_Image { get { return string.Empty; } }

        public virtual string ECUImageFullPath
        {
            get { return ecuImageFullPath; }
            set
            {
                string extension = Path.GetExtension(value ?? string.Empty);
                if (!GetSupportedExtensions().Any(supported => string.Equals(supported, extension, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new ArgumentException("Unsupported ECU image file: " + value);
                }
                ecuImageFullPath = value;
            }
        }

        [Browsable(false)]
        public object ActiveVariableDescription
        {
            get
            {
                IVDVariableDescription active;
                variableDescriptions.TryGetValue(ActiveVariableDescriptionInternal, out active);
                return active;
            }
        }

        public virtual string ActiveVariableDescriptionInternal { get; private set; } = string.Empty;

        [Browsable(false)]
        public object VariableDescriptions
        {
            get { return variableDescriptions.Keys.ToArray(); }
        }

        protected abstract Guid GetDeviceGuid();

        protected abstract int GetSubModuleNumber();

        protected virtual string[] GetSupportedExtensions()
        {
            return new string[0];
        }

        public virtual object[] ProvideWizardPages(WizardPurpose purpose, int commandID)
        {
            return new object[0];
        }

        public virtual bool HasPlatformInformation(PlatformInformation information)
        {
            return false;
        }

        public virtual object GetPlatformInformation(PlatformInformation information)
        {
            throw new COMException("No platform information " + information);
        }

        public virtual int OnSingleDevicePropertyChanged(string propertyName)
        {
            return 0;
        }

        public bool GetDevicePropertyValue(string name, out object value)
        {
            return device.TryGetProperty(name, out value);
        }

        public bool SetDevicePropertyValue(string name, object value)
        {
            return device.TrySetProperty(name, value);
        }

        public object GetPropertyValueFromDeviceProperty(string name)
        {
            object value;
            if (!device.TryGetProperty(name, out value))
            {
                throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR + ": " + name);
            }
            return value;
        }

        public void SetPropertyValueToDeviceProperties(string name, object value)
        {
            if (!device.TrySetProperty(name, value))
            {
                throw new COMException(CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR + ": " + name);
            }
        }

        public void CheckDeviceStateDisconnected()
        {
            if (ConnectionState != ConnectionState.Disconnected)
            {
                throw new COMException(CommonResources.IDS_EXCEPT_NOT_DISCONNECTED);
            }
        }

        protected void HandleStack(int errorCode)
        {
            if (errorCode != 0)
            {
                throw new COMException("The device answered error " + errorCode, errorCode);
            }
        }

        protected int FireEvent(EventHandler<EventArgs> handler)
        {
            handler?.Invoke(this, EventArgs.Empty);
            return 0;
        }

        public bool CanStartMeasurement()
        {
            return ConnectionState == ConnectionState.Connected && MeasurementState == MeasurementState.Stopped;
        }

        public bool CanStopMeasurement()
        {
            return MeasurementState == MeasurementState.Started;
        }

        public bool CanStartOnlineCalibration()
        {
            return ConnectionState == ConnectionState.Connected && CalibrationState == PlatformCalibrationState.Offline;
        }

        public bool CanStopOnlineCalibration()
        {
            return CalibrationState == PlatformCalibrationState.WorkingPage;
        }

        public void Connect()
        {
            if (ConnectionState == ConnectionState.Connected)
            {
                return;
            }
            device.Connect();
            ConnectionState = ConnectionState.Connected;
            (this as IConnectionDeviceEvents)?.OnPlatformConnected();
        }

        public void Disconnect()
        {
            if (ConnectionState == ConnectionState.Disconnected)
            {
                return;
            }
            StopMeasurement();
            StopOnlineCalibration();
            device.Disconnect();
            ConnectionState = ConnectionState.Disconnected;
            (this as IConnectionDeviceEvents)?.OnPlatformDisconnected();
        }

        public void StartMeasurement()
        {
            if (!CanStartMeasurement())
            {
                throw new COMException(CommonResources.IDS_EXCEPT_NOT_CONNECTED);
            }
            IMeasurementDeviceEvents events = this as IMeasurementDeviceEvents;
            MeasurementState = MeasurementState.Starting;
            events?.OnPlatformMeasurementStarting();
            device.SetDaqRunning(true);
            MeasurementState = MeasurementState.Started;
            events?.OnPlatformMeasurementStarted();
        }

        public void StopMeasurement()
        {
            if (MeasurementState == MeasurementState.Stopped)
            {
                return;
            }
            device.SetDaqRunning(false);
            MeasurementState = MeasurementState.Stopped;
            (this as IMeasurementDeviceEvents)?.OnPlatformMeasurementStopped();
        }

        public void StartOnlineCalibration()
        {
            if (!CanStartOnlineCalibration())
            {
                throw new COMException(CommonResources.IDS_EXCEPT_NOT_CONNECTED);
            }
            ICalibrationDeviceEvents events = this as ICalibrationDeviceEvents;
            events?.OnPlatformOnlineCalibrationStarting();
            CalibrationState = PlatformCalibrationState.WorkingPage;
            events?.OnPlatformOnlineCalibrationStarted();
        }

        public void StopOnlineCalibration()
        {
            if (CalibrationState == PlatformCalibrationState.Offline)
            {
                return;
            }
            CalibrationState = PlatformCalibrationState.Offline;
            (this as ICalibrationDeviceEvents)?.OnPlatformOnlineCalibrationStopped();
        }

        /// <summary>The host adds a variable description when the device supports it, and asks
        /// the platform for its raster providers.</summary>
        public IList<IRasterProvider> AddVariableDescription(IVDVariableDescription legacyVariableDescription)
        {
            IVariableDescriptionContainer container = ServiceProvider.GetService<IVariablesManagement>()
                .VarDescWrapperConverter.GetModernForLegacy(legacyVariableDescription);
            if (!SupportVariableDescription(container))
            {
                throw new ArgumentException("The variable description is not supported: " + legacyVariableDescription.Name);
            }
            List<IRasterProvider> rasterProviders = GetRasterProvider(legacyVariableDescription).ToList();
            variableDescriptions[legacyVariableDescription.Name] = legacyVariableDescription;
            ActiveVariableDescriptionInternal = legacyVariableDescription.Name;
            device.PutVariableDescription(legacyVariableDescription, null);
            return rasterProviders;
        }

        /// <summary>The host deletes a variable description after the platform has cleaned up.</summary>
        public void DeleteVariableDescription(string name)
        {
            (this as ISupportingCleanUpOnDeleteVariableDescription)?.CleanUpOnDeleteVariableDescription(new CSCContextDeleteVariableDescription(name));
            variableDescriptions.Remove(name);
            if (ActiveVariableDescriptionInternal == name)
            {
                ActiveVariableDescriptionInternal = string.Empty;
            }
        }

        public virtual bool SupportVariableDescription(IVariableDescriptionContainer variableDescriptionContainer)
        {
            return true;
        }

        protected abstract IEnumerable<IRasterProvider> GetRasterProvider(IVDVariableDescription legacyVariableDescription);
    }
}
