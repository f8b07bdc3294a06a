namespace TalbeRia.Controls.Diagrams.Tools
{
    /// <summary>
    /// Defines a type for copy, cut and paste operations. 
    /// </summary>
    public interface ICopyPasteTool : IDiagramTool
    {
        /// <summary>
        /// Cut</summary>
        void Cut();
        /// <summary>
        /// Copy</summary>
        void Copy();
        /// <summary>
        /// Paste</summary>
        void Paste();
    }
}
