/*
 * Lays user controls out on fixed-size pages as soon as a renderer is constructed, and saves the
 * result as PDF. An array gives one control per page, while a list of PageBreakableUserControl
 * items is grouped so that a new page begins at each item marked for a break. Saving asks for a
 * path, writes the fixed document into an in-memory XPS package, converts it to PDF with PdfSharp
 * and logs the path; the parameterless overload also shows a confirmation box.
 */
using UtilitiesLib.Logs;
using Microsoft.Win32;
using PdfSharp.Xps;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using UtilitiesWindows.Localisation;

namespace UtilitiesWindows.Reports
{
    public class FixedReportRenderer
    {
        private const string s_LogSource = "FixedReportRenderer";
        private const string s_DefaultFontFamily = "Calibri";
        private const double s_ReportHeight = 1122.24;
        private const double s_ReportWidth = 793.92;
        public FontFamily ReportFontFamily { get; set; }
        private FixedDocument m_Report = null;
        private string m_PreviewWindowXaml = @"<Window
                xmlns ='http://schemas.microsoft.com/netfx/2007/xaml/presentation'
                xmlns:x ='http://schemas.microsoft.com/winfx/2006/xaml'
                Title ='Preview - @@TITLE'
                WindowStartupLocation ='CenterOwner'>
                              <DocumentViewer Name='dv1'/>
             </Window>";

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedReportRenderer"/> class." />
        /// </summary>
        /// <param name="content">Collection of <see cref="UserControl[]" containing the controls that will be rendered." /></param>
        public FixedReportRenderer(UserControl[] content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }
            ReportFontFamily = new FontFamily(s_DefaultFontFamily);
            // Rendering happens here, so the font is set first; changing ReportFontFamily later
            // does not affect controls already laid out.
            m_Report = RenderFixedDocument(content);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedReportRenderer"/> class." />
        /// </summary>
        /// <param name="content">Collection of <see cref="List{PageBreakableUserControl}" containing the controls that will be rendered." /></param>
        public FixedReportRenderer(List<PageBreakableUserControl> content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }
            ReportFontFamily = new FontFamily(s_DefaultFontFamily);
            m_Report = RenderFixedDocument(content);
        }

        private FixedDocument RenderFixedDocument(List<PageBreakableUserControl> content)
        {
            var fixedDocument = new FixedDocument();
            int count = content.Count;
            int i = 0;
            // Each pass of the outer loop builds one page. The do-while always takes at least the
            // current control, so the first control opens page one whatever its flag. Flags
            // [false, false, true, false] give pages {0, 1} and {2, 3}, and an empty list gives a
            // document with no pages.
            while (i < count)
            {
                StackPanel stackPanel = new()
                {
                    Orientation = System.Windows.Controls.Orientation.Vertical,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Width = s_ReportWidth
                };
                do
                {
                    content[i].Control.FontFamily = ReportFontFamily;
                    // The stack panel becomes the control's parent, and WPF allows an element only
                    // one parent, so a control can appear in only one rendered document.
                    stackPanel.Children.Add(content[i].Control);
                    i++;
                } while (i < count && !content[i].PageBreakBefore);
                var pageContent = new PageContent();
                var fixedPage = new FixedPage()
                {
                    Height = s_ReportHeight,
                    Width = s_ReportWidth
                };
                fixedPage.Children.Add(stackPanel);
                fixedPage.HorizontalAlignment = HorizontalAlignment.Center;

                ((IAddChild)pageContent).AddChild(fixedPage);
                pageContent.HorizontalAlignment = HorizontalAlignment.Center;
                fixedDocument.Pages.Add(pageContent);
            }
            return fixedDocument;
        }
        private FixedDocument RenderFixedDocument(UserControl[] content)
        {
            var fixedDocument = new FixedDocument();
            foreach (UserControl customControl in content)
            {
                // Each control fills a page of its own, with no grouping by break flags.
                customControl.FontFamily = ReportFontFamily;
                var pageContent = new PageContent();
                var fixedPage = new FixedPage()
                {
                    Height = s_ReportHeight,
                    Width = s_ReportWidth
                };
                fixedPage.Children.Add(customControl);
                ((IAddChild)pageContent).AddChild(fixedPage);
                fixedDocument.Pages.Add(pageContent);
            }
            return fixedDocument;
        }

        public void SavePdf()
        {
            // An empty path makes the dialog open without a suggested folder or file name.
            string filePath = string.Empty;
            if (SavePdf(ref filePath))
            {
                MessageBox.Show(MessageStrings.REPORT_CREATED_AT + " " + filePath, UIStrings.REPORT, MessageBoxButton.OK);
            }
        }

        public bool SavePdf(ref string filePath)
        {
            // filePath goes in as the suggested path and comes back as the chosen one, or empty
            // when the user cancels, in which case false is returned.
            m_FilePath = filePath;
            filePath = PdfDialog();
            if (!string.IsNullOrEmpty(filePath))
            {
                using (var stream = new MemoryStream())
                {
                    // The package must be closed before PdfSharp reads the stream, so all writing
                    // stays inside these usings.
                    using (Package package = Package.Open(stream, FileMode.Create))
                    {
                        using (var doc = new XpsDocument(package))
                        {
                            XpsDocument.CreateXpsDocumentWriter(doc).Write(m_Report);
                        }
                    }
                    var xpsDoc = PdfSharp.Xps.XpsModel.XpsDocument.Open(stream);
                    XpsConverter.Convert(xpsDoc, filePath, 0);
                }
                // Logging and the true result come only after conversion completes; an exception
                // from writing or converting propagates to the caller.
                Logger.Log($"Report created at: {filePath}", s_LogSource, UtilitiesLib.Logs.ApplicationLogType.INFO);
                return true;
            }
            return false;

        }

        private string m_FilePath;
        private string PdfDialog()
        {
            string outputFilePath = string.Empty;
            SaveFileDialog saveFileDialog = new()
            {
                DefaultExt = ".pdf",
                Filter = "PDF Documents (.pdf)|*.pdf"
            };
            // A blank path leaves the dialog's folder and file name at their defaults.
            if (!string.IsNullOrWhiteSpace(m_FilePath))
            {
                saveFileDialog.InitialDirectory = Path.GetDirectoryName(m_FilePath);
                saveFileDialog.FileName = Path.GetFileName(m_FilePath);
            }
            if (saveFileDialog.ShowDialog() == true)
            {
                outputFilePath = saveFileDialog.FileName;
            }
            return outputFilePath;
        }
    }
}
