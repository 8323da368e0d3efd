/*
 * Adapts one GSI2ConfigurationCheckState value, fixed at construction, to ILedDisplay so that a
 * grid cell shows a single LED with the state name to its right. Succeeded shows green, Failed
 * shows red and every other state shows gray.
 */
using System;
using System.Drawing;

using torneTec.PlatformManagement.Automation;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.PlatformObjects.GSI2
{
    public class GSI2ConfigurationCheckStateLED : ILedDisplay
    {
        private GSI2ConfigurationCheckState gsi2ConfigurationCheckState;
        public GSI2ConfigurationCheckStateLED(GSI2ConfigurationCheckState state)
        {
            this.gsi2ConfigurationCheckState = state;
        }
        //Count of LEDs
        public int Count
        {
            get { return 1; }
        }
        //Alignment within the cell
        public CellAlignment CellAlignment
        {
            get { return CellAlignment.TopLeft; }
        }
        //Relation between image and text
        public ImageTextRelation ImageTextRelation
        {
            get { return ImageTextRelation.ImageLeftOfText; }
        }
        /// <summary>
        /// Gets color of i-th LED
        /// </summary>
        /// <param name="index">Ordinal number of LED</param>
        /// <returns>LED color </returns>
        public System.Drawing.Color GetColor(int index)
        {
            // index is ignored because Count is 1. Any state besides the two named ones, including
            // an undefined numeric value, falls to gray.
            switch (this.gsi2ConfigurationCheckState)
            {
                case GSI2ConfigurationCheckState.Succeeded:
                    return Color.Green;
                case GSI2ConfigurationCheckState.Failed:
                    return Color.Red;
                default:
                    return Color.Gray;
            }
        }
        public string GetString(int index)
        {
            // Returns the member name, such as "Succeeded"; Enum.GetName returns null for a value
            // that is not a defined member.
            return Enum.GetName(this.gsi2ConfigurationCheckState.GetType(), this.gsi2ConfigurationCheckState);
        }
    }
}
