/*
 * Word helpers: one builds a document name from a prefix plus a 17-digit timestamp that runs from
 * year down to milliseconds. The other opens a document read-only through
 * Globals.ThisAddIn.Application, saves its first page as a PNG and closes it without saving.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Word = Microsoft.Office.Interop.Word;

namespace CalriTix.MyClass
{
    public sealed class ClsWord
    {
        /// <summary>
        /// 新しい文書名（拡張子なし）を返す。例：書式20261213214000123
        /// </summary>
        public static string GetNewDocumentName(string strPrefix)
        {
            // Two calls with the same prefix within the same millisecond return the same name.
            return strPrefix + DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }

        /// <summary>
        /// 文書の1ページ目のプレビュー画像を出力フォルダに「名前-0.png」で作成する
        /// </summary>
        public static void CreatePreview(string strDocPath, string strOutFolder, string strName)
        {
            object fileName = strDocPath;
            object readOnly = true;
            object missing = System.Reflection.Missing.Value;
            Word.Document doc = Globals.ThisAddIn.Application.Documents.Open(
                ref fileName, ref missing, ref readOnly, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing);
            try
            {
                // Word's collections are one-based, so Panes[1].Pages[1] is the first page.
                // Image.FromStream decodes its EnhMetaFileBits metafile, and the image is then
                // written out as PNG.
                byte[] bits = (byte[])doc.ActiveWindow.Panes[1].Pages[1].EnhMetaFileBits;
                using (MemoryStream ms = new MemoryStream(bits))
                using (Image img = Image.FromStream(ms))
                using (FileStream fs = File.Create(strOutFolder + "\\" + strName + "-0.png"))
                {
                    img.Save(fs, ImageFormat.Png);
                }
            }
            finally
            {
                object saveChanges = false;
                doc.Close(ref saveChanges, ref missing, ref missing);
            }
        }
    }
}
