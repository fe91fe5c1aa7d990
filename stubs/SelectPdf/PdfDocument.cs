// Stand-in for SelectPdf.PdfDocument (package Select.HtmlToPdf.NetCore, not served): the bytes of a converted PDF.
namespace SelectPdf
{
    public class PdfDocument
    {
        private byte[] _content;

        internal PdfDocument(byte[] content)
        {
            _content = content;
        }

        public byte[] Save()
        {
            return _content;
        }

        public void Close()
        {
            _content = null;
        }
    }
}
