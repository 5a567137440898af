/*
 * Builds a report from user controls as a flowing WPF document and saves it as PDF. RenderReport
 * must run before SavePdf, because SavePdf paginates the document that RenderReport stores. Saving
 * asks the user for a path, paginates the flow document into a fixed document through an in-memory
 * XPS package, writes that to a second XPS package, converts it to PDF with PdfSharp and logs the
 * path.
 */
using UtilitiesLib.Logs;
using UtilitiesWindows.Localisation;
using UtilitiesWindows.Reports;
using Microsoft.Win32;
using PdfSharp.Xps;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Media;
using System.Windows.Xps.Packaging;

namespace UtilitiesWindows.Reporting
{
    public class DynamicReportRenderer
    {
        private const string s_LogSource = "DynamicReportRenderer";
        private const string s_DefaultFontFamily = "Calibri";
        /// <summary>
        /// Page size in WPF device-independent units of 1/96 inch, so 793.92 by 1122.24 is 8.27 by
        /// 11.69 inches.
        /// </summary>
        private const double s_ReportHeight = 1122.24;
        private const double s_ReportWidth = 793.92;

        private const string s_PreviewWindowXaml = @"<Window
                xmlns ='http://schemas.microsoft.com/netfx/2007/xaml/presentation'
                xmlns:x ='http://schemas.microsoft.com/winfx/2006/xaml'
                Title ='Preview - Report'
                WindowStartupLocation ='CenterOwner'>
                              <DocumentViewer Name='dv1'/>
             </Window>";


        public FontFamily ReportFontFamily { get; set; }

        private FlowDocument m_Report = null;
        private string m_FilePath;
        List<PageBreakableUserControl> m_Content;

        public DynamicReportRenderer(List<PageBreakableUserControl> content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }
            m_Content = content;
            ReportFontFamily = new FontFamily(s_DefaultFontFamily);
        }

        public void RenderReport()
        {
            m_Report = RenderDynamicDocument(m_Content);
        }

        private FlowDocument RenderDynamicDocument(List<PageBreakableUserControl> content)
        {
            // Making the column as wide as the page and fixing its width keeps the content in a
            // single column across the page.
            var flowDocument = new FlowDocument
            {
                FontFamily = ReportFontFamily,
                PageHeight = s_ReportHeight,
                PageWidth = s_ReportWidth,
                ColumnWidth = s_ReportWidth,
                IsColumnWidthFlexible = false
            };
            foreach (PageBreakableUserControl customControl in content)
            {
                var customUIContainer = new BlockUIContainer(customControl.Control);
                customUIContainer.FontFamily = ReportFontFamily;
                // Each control gets its own block, and its flag decides whether that block starts
                // a new page.
                customUIContainer.BreakPageBefore = customControl.PageBreakBefore;
                flowDocument.Blocks.Add(customUIContainer);
            }
            return flowDocument;
        }

        private FixedDocument CreateFixedDocumentFromReport()
        {
            DocumentPaginator paginator = ((IDocumentPaginatorSource)m_Report).DocumentPaginator;
            var stream = new MemoryStream();
            var xpsPackage = Package.Open(stream, FileMode.Create, FileAccess.ReadWrite);
            var packageUri = new Uri("pack://temp.xps");
            // The URI is removed before it is added because PackageStore refuses a second package
            // under the same URI, which would break every save after the first.
            PackageStore.RemovePackage(packageUri);
            PackageStore.AddPackage(packageUri, xpsPackage);
            var xpsDocument = new XpsDocument(xpsPackage, CompressionOption.NotCompressed, packageUri.ToString());
            var xpsWriter = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
            xpsWriter.Write(paginator);
            // The writer produces one fixed document sequence, and its first reference is the
            // paginated report.
            var fixedDocument = xpsDocument.GetFixedDocumentSequence().References[0].GetDocument(true);
            return fixedDocument;
        }

        public bool SavePdf(ref string filePath)
        {
            m_FilePath = filePath;
            // On entry filePath is only the suggested name for the dialog; on return it holds the
            // chosen path, or an empty string when the dialog is cancelled and false is returned.
            filePath = PdfDialog();
            if (!string.IsNullOrEmpty(filePath))
            {
                FixedDocument fixedDocument = CreateFixedDocumentFromReport();
                using (var stream = new MemoryStream())
                {
                    using (Package package = Package.Open(stream, FileMode.Create))
                    {
                        using (var doc = new XpsDocument(package))
                        {
                            // The nested usings close the XPS document and the package before
                            // PdfSharp reads the stream, so every part is written into it first.
                            XpsDocument.CreateXpsDocumentWriter(doc).Write(fixedDocument);
                        }
                    }
                    var xpsDoc = PdfSharp.Xps.XpsModel.XpsDocument.Open(stream);
                    XpsConverter.Convert(xpsDoc, filePath, 0);
                }
                Logger.Log($"Report created at: {filePath}", s_LogSource, UtilitiesLib.Logs.ApplicationLogType.INFO);
                return true;

            }
            return false;
        }

        private string PdfDialog()
        {
            string outputFilePath = string.Empty;
            SaveFileDialog saveFileDialog = new()
            {
                DefaultExt = ".pdf",
                Filter = "PDF Documents (.pdf)|*.pdf",
                InitialDirectory = Path.GetDirectoryName(m_FilePath),
                FileName = Path.GetFileName(m_FilePath)
            };
            // ShowDialog returns a nullable bool, so only an explicit confirmation yields a path.
            if (saveFileDialog.ShowDialog() == true)
            {
                outputFilePath = saveFileDialog.FileName;
            }
            return outputFilePath;
        }
    }
}
