using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace TalbeRia.Controls.Diagrams
{
    /// <summary>
    /// Defines an additional UI representation of an <see cref="IDiagramDocument"/>.
    /// </summary>
    public interface IDiagramDocumentPresenter 
    {      
        /// <summary>
        /// Exports the <see cref="T:TalbeRia.Core.Diagrams.Base.IDiagramDocument"/> linked to this object as an Image.
        /// </summary>
        /// <returns>A <see cref="BitmapSource"/></returns>
        BitmapSource ExportAsImage();
        /// <summary>
        /// Exports the linked document to a PDF file at the given path. The work is asynchronous,
        /// so callers should await the returned task before reading or moving the file.
        /// </summary>
        Task ExportAsPDF(string filename);
    }
}
