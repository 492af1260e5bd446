namespace shConsole.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan =
            new System.Resources.ResourceManager("shConsole.Properties.Resources", typeof(Resources).Assembly);

        internal static System.Drawing.Bitmap Console
        {
            get { return (System.Drawing.Bitmap)resourceMan.GetObject("Console"); }
        }

        internal static System.Drawing.Bitmap Blank_Dialog
        {
            get { return (System.Drawing.Bitmap)resourceMan.GetObject("Blank_Dialog"); }
        }
    }
}
