// Stand-in for Microsoft.Office.Interop.Word: Word itself, a host that is not rebuilt here.
// Only the members that the add-in calls. A document is the bytes of the file it was opened from
// (an added one is empty); saving writes them to the file named. Word renders pages, and this
// stand-in is no renderer: a page's picture is a blank page.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat { wdFormatDocument = 0, wdFormatDocumentDefault = 16 }

    public enum WdOpenFormat { wdOpenFormatAuto = 0, wdOpenFormatDocument = 1 }

    public enum WdDocumentType { wdTypeDocument = 0 }

    public delegate void ApplicationEvents4_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);

    public class Application
    {
        public Application() { Documents = new Documents(this); }

        /// <summary>Raised when the user saves a document (Document.Save), before it is written.</summary>
        public event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;

        internal bool BeforeSave(Document doc)
        {
            bool saveAsUI = false, cancel = false;
            if (DocumentBeforeSave != null) DocumentBeforeSave(doc, ref saveAsUI, ref cancel);
            return !cancel;
        }

        public Documents Documents { get; private set; }

        public Document ActiveDocument { get; internal set; }
    }

    public class Documents : IEnumerable<Document>
    {
        private readonly Application app;
        private readonly List<Document> list = new List<Document>();

        internal Documents(Application app) { this.app = app; }

        public int Count { get { return list.Count; } }

        public Document Add()
        {
            return Track(new Document(app, new byte[0], ""));
        }

        /// <summary>
        /// Only FileName is read, so ReadOnly, Visible, the passwords and Format have no effect
        /// here, whereas Word honours them.
        /// </summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string path = (string)FileName;
            return Track(new Document(app, File.ReadAllBytes(path), path));
        }

        internal void Remove(Document d)
        {
            list.Remove(d);
            app.ActiveDocument = list.Count > 0 ? list[list.Count - 1] : null;
        }

        private Document Track(Document d)
        {
            list.Add(d);
            app.ActiveDocument = d;
            return d;
        }

        public IEnumerator<Document> GetEnumerator() { return list.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }

    public class Document
    {
        private readonly Application app;
        private readonly byte[] content;

        internal Document(Application app, byte[] content, string fullName)
        {
            this.app = app;
            this.content = content;
            FullName = fullName;
        }

        public string FullName { get; private set; }

        public bool Saved { get; set; }

        public void Activate() { app.ActiveDocument = this; }

        /// <summary>
        /// Each read gives a new Window. The panes and pages under it accept any index, where
        /// Word's collections throw on an index out of range.
        /// </summary>
        public Window ActiveWindow { get { return new Window(); } }

        /// <summary>
        /// SaveChanges is ignored and nothing is written, while Word saves, discards or prompts as
        /// SaveChanges says.
        /// </summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            app.Documents.Remove(this);
        }

        /// <summary>The user's save (上書き保存): Word's save event, then the file is written.</summary>
        public void Save()
        {
            if (app.BeforeSave(this))
            {
                File.WriteAllBytes(FullName, content);
                Saved = true;
            }
        }

        /// <summary>
        /// FileFormat is ignored and the bytes are written unchanged, where Word converts the
        /// document to that format.
        /// </summary>
        public void SaveAs2(ref object FileName, object FileFormat)
        {
            FullName = (string)FileName;
            File.WriteAllBytes(FullName, content);
            Saved = true;
        }

        public void SaveAs2(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks,
            ref object CompatibilityMode)
        {
            SaveAs2(ref FileName, FileFormat);
        }
    }

    public class Window
    {
        public Panes Panes { get { return new Panes(); } }
    }

    public class Panes
    {
        public Pane this[int index] { get { return new Pane(); } }
    }

    public class Pane
    {
        public Pages Pages { get { return new Pages(); } }
    }

    public class Pages
    {
        public Page this[int index] { get { return new Page(); } }
    }

    public class Page
    {
        /// <summary>The page's picture: a blank A4 page (as PNG bytes).</summary>
        public object EnhMetaFileBits
        {
            // Word returns the rendered page as enhanced-metafile bits, but here the page is a 210
            // by 297 pixel bitmap.
            get
            {
                using (Bitmap page = new Bitmap(210, 297))
                using (MemoryStream ms = new MemoryStream())
                {
                    using (Graphics g = Graphics.FromImage(page)) g.Clear(Color.White);
                    page.Save(ms, ImageFormat.Png);
                    return ms.ToArray();
                }
            }
        }
    }
}
