namespace torneTec.PlatformObjects.GSI2
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation;
    using torneTec.Common.Types.Automation;
    using torneTec.PlatformManagement.Automation;
    using torneTec.Visualization.PropertyGrid;

    /// <summary>
    /// Represents a collection of IPmXCPSlaveIdentification objects.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmXCPSlaveIdentifications))]
    [Guid("FBADA419-B30D-4476-9965-B457C7891BBF")]
    [LocalizableDisplayName("SLAVE_IDENTIFICATIONS_name",
        "torneTec.PlatformObjects.XCP.Resources.XcpResource", "torneTec.PlatformBase")]
    public class GSI2SlaveIdentifications : IPmXCPSlaveIdentifications, IPropertyGridBaseList
    {
        /// <summary>
        /// The platform
        /// </summary>
        private GSI2Platform platform;

        /// <summary>
        /// List with all ECUId
        /// </summary>
        private List<GSI2SlaveIdentification> slaveIdentifications;

        /// <summary>
        /// Invoker that marshals automation calls to the STA thread
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Initializes a new instance of the <see cref="GSI2SlaveIdentifications"/> class.
        /// </summary>
        /// <param name="platform">the platform.</param>
        public GSI2SlaveIdentifications(GSI2Platform platform)
        {
            // The collection is fixed at four entries, typed 0 to 3. Nothing adds or removes
            // entries later, so valid indices are always 0 to 3.
            this.slaveIdentifications = new List<GSI2SlaveIdentification>();
            this.platform = platform;
            this.slaveIdentifications.Add(new GSI2SlaveIdentification(this.platform, 0));
            this.slaveIdentifications.Add(new GSI2SlaveIdentification(this.platform, 1));
            this.slaveIdentifications.Add(new GSI2SlaveIdentification(this.platform, 2));
            this.slaveIdentifications.Add(new GSI2SlaveIdentification(this.platform, 3));
        }

        #region IPmXCPSlaveIdentifications Elements

        /// <summary>
        /// Gets the number of elements in the collection.
        /// </summary>
        int IPmXCPSlaveIdentifications.Count
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> invoker = () => ((IPmXCPSlaveIdentifications)this).Count;
                    return this.m_STAInvoker.Call(invoker);
                }

                using (new AutomationFlag(true))
                {
                    return this.Count;
                }
            }
        }

        /// <summary>
        /// Returns an enumerator that enumerates all elements in the collection.
        /// </summary>
        /// <returns>
        /// An enumerator over the slave identifications.
        /// </returns>
        IEnumerator IPmXCPSlaveIdentifications.GetEnumerator()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> invoker = () => ((IPmXCPSlaveIdentifications)this).GetEnumerator();
                return this.m_STAInvoker.Call(invoker);
            }

            using (new AutomationFlag(true))
            {
                return this.GetEnumerator();
            }
        }

        /// <summary>
        /// Provides access to the items in the collection.
        /// </summary>
        /// <param name="Index">indexes the list.</param>
        /// <returns>
        /// An IPmXCPSlaveIdentification object.
        /// </returns>
        IPmXCPSlaveIdentification IPmXCPSlaveIdentifications.Item(object Index)
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                // The index is passed to the marshalled call as an argument, so the STA thread
                // receives the caller's value instead of reading it from a shared field.
                STAInvoker.STACallWrapper<IPmXCPSlaveIdentification, object> invoker = index => ((IPmXCPSlaveIdentifications)this).Item(index);
                return this.m_STAInvoker.Call(invoker, Index);
            }

            using (new AutomationFlag(true))
            {
                return this.Item(Index);
            }
        }

        #endregion

        #region IPropertyGridBaseList Elements

        #region IPropertyGridBaseList Members

        /// <summary>
        /// Gets the number of elements in the collection.
        /// </summary>
        int IPropertyGridBaseList.Count
        {
            // Grid access bypasses the STA and automation wrappers used by the COM members.
            get { return this.Count; }
        }

        /// <summary>
        /// Gets the element at specified the index.
        /// </summary>
        /// <param name="index">The index of the element.</param>
        /// <returns>The element at the specified index.</returns>
        object IPropertyGridBaseList.Item(int index)
        {
            return this.Item(index);
        }

        /// <summary>
        /// Gets the type of the list items.
        /// </summary>
        /// <value>The type of items in the list.</value>
        Type IPropertyGridBaseList.ListItemType
        {
            get { return typeof(GSI2SlaveIdentification); }
        }
        #endregion

        #endregion

        /// <summary>
        /// Gets the number of elements in the collection.
        /// </summary>
        public int Count
        {
            get
            {
                return this.slaveIdentifications.Count;
            }
        }

        /// <summary>
        /// Returns an enumerator that enumerates all elements in the collection.
        /// </summary>
        /// <returns>An GenericEnumeratorWrapper object.</returns>
        public IEnumerator GetEnumerator()
        {
            // The list enumerator is wrapped before it is returned through automation.
            return new GenericEnumeratorWrapper(this.slaveIdentifications.GetEnumerator());
        }

        /// <summary>
        /// Provides access to the items in the collection.
        /// </summary>
        /// <param name="index">The index value that specifies the item to be returned. This index value is of type VARIANT, either an alphanumeric index value of
        /// type String or an integer value of index of type Integer.</param>
        /// <returns>A GSI2SlaveIdentification object.</returns>
        public GSI2SlaveIdentification Item(object index)
        {
            // Strings are always rejected, even numeric ones like "2", and only
            // numeric-convertible values are accepted.
            TypeCode indexTypecode = Convert.GetTypeCode(index);
            if (TypeCode.String == indexTypecode)
            {
                throw new ArgumentException();
            }
            else
            {
                try
                {
                    // Convert.ChangeType rounds fractional values, so 1.6 selects entry 2. Values
                    // outside 0 to 3 throw ArgumentOutOfRangeException instead of
                    // ArgumentException.
                    int slot = (int)Convert.ChangeType(index, typeof(int));
                    return this.slaveIdentifications[slot];
                }
                catch (InvalidCastException)
                {
                    throw new ArgumentException();
                }
            }
        }
    }
}
