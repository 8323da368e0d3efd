namespace torneTec.PlatformObjects.GSI2
{
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation;
    using torneTec.PlatformManagement.Automation;
    using torneTec.PlatformObjects.Common.Resources;

    /// <summary>
    /// Represents one of the 4 XCP transport layer addressing information.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmXCPSlaveIdentification))]
    [Guid("CBEB5836-D476-4C57-85C6-886B4F58ED41")]
    public class GSI2SlaveIdentification : IPmXCPSlaveIdentification
    {
        /// <summary>
        /// The platform
        /// </summary>
        private GSI2Platform platform;

        /// <summary>
        /// The type
        /// </summary>
        private int type;

        /// <summary>
        /// Invoker that marshals automation calls to the STA thread
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Initializes a new instance of the <see cref="GSI2SlaveIdentification"/> class.
        /// </summary>
        /// <param name="platform">Platform object</param>
        /// <param name="type">a integer specifying the type</param>
        public GSI2SlaveIdentification(GSI2Platform platform, int type)
        {
            // The type is the slot number 0 to 3 and picks which ECUID_n device property is read.
            this.platform = platform;
            this.type = type;
        }

        #region IPmXCPSlaveIdentification Members

        /// <summary>
        /// Gets the member value.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        string IPmXCPSlaveIdentification.Identifier
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> invoker = () => ((IPmXCPSlaveIdentification)this).Identifier;
                    return this.m_STAInvoker.Call(invoker);
                }

                using (new AutomationFlag(true))
                {
                    return this.Identifier;
                }
            }
        }

        /// <summary>
        /// Gets the member value.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        int IPmXCPSlaveIdentification.Type
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> invoker = () => ((IPmXCPSlaveIdentification)this).Type;
                    return this.m_STAInvoker.Call(invoker);
                }

                using (new AutomationFlag(true))
                {
                    return this.Type;
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets the id of the Slave Identification.
        /// </summary>
        public string Identifier
        {
            get
            {
                // Slot 2, for example, reads the device property "ECUID_2".
                string propertyName = string.Format("{0}_{1}", "ECUID", this.type);
                string property = (string)this.platform.GetPropertyValueFromDeviceProperty(propertyName);
                // Under automation the default placeholder counts as no value and raises a COM
                // error. The grid still shows the placeholder text.
                if (property.Equals(CommonResources.IDS_DEFAULT_VALUE) && this.platform.IsAutomated)
                {
                    throw new COMException(CommonResources.IDS_EXCEPTION_PROPERTY_NOT_AVAILABLE);
                }

                return property;
            }
        }

        /// <summary>
        /// Returns identifier of the slave identification as string
        /// </summary>
        /// <returns>Identifier of the slave identification</returns>
        public override string ToString()
        {
            // The grid labels each entry by its slot number, not by its identifier.
            return this.type.ToString();
        }

        /// <summary>
        /// Gets the type of the Slave Identification.
        /// </summary>
        [Browsable(false)]
        public int Type
        {
            get
            {
                return this.type;
            }
        }
    }
}
