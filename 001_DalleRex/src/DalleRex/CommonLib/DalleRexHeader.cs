namespace DalleRex.CommonLib
{
    /// <summary>
    /// The gradient caption band at the top or bottom of a dialog
    /// </summary>
    public class DalleRexHeader : LabelEx
    {
        /// <summary>
        /// The caption shown in the band
        /// </summary>
        public string LabelText
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}
