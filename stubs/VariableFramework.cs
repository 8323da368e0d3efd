// Stand-in for the host's variable description and raster framework: the legacy and modern
// variable descriptions, the variables management service, raster providers for XCP, the
// sequence controller's contexts and the message handler. Not the host's code: written from how
// src/ calls it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.MessageHandler;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.Common.VariableFramework.RasterService.Provider.Xcp.TransportLayer;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDeskSequenceController.Interfaces;

namespace torneTec.Common.BasicVarDesc
{
    /// <summary>A variable description as the host's legacy model holds it.</summary>
    public interface IVDVariableDescription
    {
        string Name { get; }
        string FilePath { get; }
        IList<string> Rasters { get; }
    }

    public class VDVariableDescription : IVDVariableDescription
    {
        public VDVariableDescription(string name, string filePath, params string[] rasters)
        {
            Name = name;
            FilePath = filePath;
            Rasters = rasters;
        }

        public string Name { get; }
        public string FilePath { get; }
        public IList<string> Rasters { get; }
    }
}

namespace torneTec.Common.VariableFramework.VariableDescriptionModel
{
    public class FormatSpecificData
    {
        /// <summary>The A2L file of an A2L description, else null.</summary>
        public object A2LData { get; set; }
    }

    public interface IVariableDescriptionContainer
    {
        string Name { get; }
        FormatSpecificData FormatSpecificData { get; }
        IList<string> Rasters { get; }
    }

    public class VariableDescriptionContainer : IVariableDescriptionContainer
    {
        public VariableDescriptionContainer(string name, FormatSpecificData formatSpecificData, IList<string> rasters)
        {
            Name = name;
            FormatSpecificData = formatSpecificData;
            Rasters = rasters;
        }

        public string Name { get; }
        public FormatSpecificData FormatSpecificData { get; }
        public IList<string> Rasters { get; }
    }
}

namespace torneTec.ControlDesk.VariablesManagementInterfaces
{
    public interface IVarDescWrapperConverter
    {
        IVariableDescriptionContainer GetModernForLegacy(IVDVariableDescription legacyVariableDescription);
    }

    public interface IVariablesManagement
    {
        IVarDescWrapperConverter VarDescWrapperConverter { get; }
    }

    public class VariablesManagement : IVariablesManagement, IVarDescWrapperConverter
    {
        public IVarDescWrapperConverter VarDescWrapperConverter
        {
            get { return this; }
        }

        public IVariableDescriptionContainer GetModernForLegacy(IVDVariableDescription legacy)
        {
            bool isA2L = string.Equals(Path.GetExtension(legacy.FilePath), ".a2l", StringComparison.OrdinalIgnoreCase);
            return new VariableDescriptionContainer(legacy.Name, new FormatSpecificData { A2LData = isA2L ? legacy.FilePath : null }, legacy.Rasters);
        }
    }
}

namespace torneTec.ControlDesk
{
    /// <summary>The host's services, by interface.</summary>
    public static class ServiceProvider
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>
        {
            { typeof(IVariablesManagement), new VariablesManagement() },
        };

        public static T GetService<T>()
        {
            return (T)services[typeof(T)];
        }
    }
}

namespace torneTec.Common.VariableFramework.RasterService.Provider.Xcp.TransportLayer
{
    public enum TransportLayer { CAN, Ethernet, GSI }

    public class TransportLayerInfo
    {
        public TransportLayerInfo(TransportLayer transportLayer, int instance)
        {
            TransportLayer = transportLayer;
            Instance = instance;
        }

        public TransportLayer TransportLayer { get; }
        public int Instance { get; }
    }
}

namespace torneTec.Common.VariableFramework.RasterService.Interfaces.Provider
{
    public interface IRasterProvider
    {
        string RasterName { get; }
        TransportLayerInfo TransportLayer { get; }
    }
}

namespace torneTec.ControlDeskSequenceController.Interfaces
{
    public interface ICSCContextChangeTransportLayer
    {
        int TransportLayerInstance { get; }
    }

    public interface ICSCContextDeleteVariableDescription
    {
        string VariableDescriptionName { get; }
    }

    public class CSCContextChangeTransportLayer : ICSCContextChangeTransportLayer
    {
        public CSCContextChangeTransportLayer(int transportLayerInstance)
        {
            TransportLayerInstance = transportLayerInstance;
        }

        public int TransportLayerInstance { get; }
    }

    public class CSCContextDeleteVariableDescription : ICSCContextDeleteVariableDescription
    {
        public CSCContextDeleteVariableDescription(string variableDescriptionName)
        {
            VariableDescriptionName = variableDescriptionName;
        }

        public string VariableDescriptionName { get; }
    }
}

namespace torneTec.ControlDesk.Devices.VariableDescription
{
    public interface ISupportingCleanUpOnDeleteVariableDescription
    {
        void CleanUpOnDeleteVariableDescription(ICSCContextDeleteVariableDescription context);
    }
}

namespace torneTec.ControlDesk.Devices.Raster
{
    public interface ISupportTransportLayerSwitch
    {
        void SwitchTransportLayer(ICSCContextChangeTransportLayer context);
    }

    /// <summary>The raster providers of an XCP variable description, one per raster, bound to a
    /// transport layer instance.</summary>
    public class XcpRaster
    {
        private readonly List<Provider> providers;

        public XcpRaster(IMessageHandler messageHandler, IVariableDescriptionContainer variableDescription, TransportLayerInfo transportLayer)
        {
            MessageHandler = messageHandler;
            providers = variableDescription.Rasters.Select(raster => new Provider(raster, transportLayer)).ToList();
        }

        public IMessageHandler MessageHandler { get; }

        public IEnumerable<IRasterProvider> RasterProvider
        {
            get { return providers; }
        }

        public void SwitchTransportLayer(ICSCContextChangeTransportLayer context)
        {
            foreach (Provider provider in providers)
            {
                provider.TransportLayer = new TransportLayerInfo(provider.TransportLayer.TransportLayer, context.TransportLayerInstance);
            }
        }

        private class Provider : IRasterProvider
        {
            public Provider(string rasterName, TransportLayerInfo transportLayer)
            {
                RasterName = rasterName;
                TransportLayer = transportLayer;
            }

            public string RasterName { get; }
            public TransportLayerInfo TransportLayer { get; set; }
        }
    }
}

namespace torneTec.Common.MessageHandler
{
    public interface IMessageHandler
    {
        int MainModuleNumber { get; }
        int SubModuleNumber { get; }
        string ModuleName { get; }
    }

    public static class MessageHandlerFactory
    {
        public static IMessageHandler CreateMessageHandler(int mainModuleNumber, int subModuleNumber, string moduleName)
        {
            return new Handler { MainModuleNumber = mainModuleNumber, SubModuleNumber = subModuleNumber, ModuleName = moduleName };
        }

        private class Handler : IMessageHandler
        {
            public int MainModuleNumber { get; set; }
            public int SubModuleNumber { get; set; }
            public string ModuleName { get; set; }
        }
    }
}
