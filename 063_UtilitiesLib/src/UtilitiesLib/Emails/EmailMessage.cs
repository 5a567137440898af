/*
 * Collects a sender, recipients, a subject, a body, attachments and an optional footer, then
 * builds a System.Net.Mail MailMessage on demand through Get. Get appends the footer to the
 * message body before it adds recipients and attachments. When a footer image is set,
 * FooterTextPosition decides where the text goes, and an HTML alternate view carries the image as
 * a linked resource that the body refers to by content id. Nothing is sent here; Emailer hands the
 * result to SmtpClient. Each Get builds a new message but reuses the same Attachment objects.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Mail;
using System.Net.Mime;
using System.Linq;
using Utilities.Constants;

namespace UtilitiesLib.Emails
{
    public class EmailMessage
    {
        private const string s_FooterAttachmentContentID = "FooterImage";
        /// <summary>
        /// {0} is replaced with the linked resource's content id, so the cid reference in the body
        /// points at the footer image.
        /// </summary>
        private const string s_ImageContentTag = "<img src=cid:{0}>";

        // Fields
        private string m_FromAddress;
        private List<string> m_ToAddresses = new List<string>();
        private List<string> m_CCAddresses = new List<string>();
        private List<string> m_BCCAddresses = new List<string>();
        private string m_Subject;
        private string m_Body;
        /// <summary>
        /// Defaults to None, the enum's first value.
        /// </summary>
        private FooterTextPositons m_FooterTextPosition;
        private bool m_IsHTML;

        /// <summary>
        /// Null until AddFooterImage runs; whether it is set decides if Get adds an HTML alternate
        /// view.
        /// </summary>
        private LinkedResource m_FooterImage;
        private List<Attachment> m_Attachments = new List<Attachment>();
        private string m_FooterText;

        public enum FooterTextPositons
        {
            None,
            AboveImage,
            BelowImage
        }

        // Properties
        public FooterTextPositons FooterTextPosition
        {
            get => m_FooterTextPosition;
            set => m_FooterTextPosition = value;
        }

        public string FromAddress
        {
            get => m_FromAddress;
            set => m_FromAddress = value;
        }
        /// <summary>
        /// Returns the live list, so callers can also add or remove addresses directly, not only
        /// through AddAddresses.
        /// </summary>
        public List<string> ToAddresses => m_ToAddresses;

        public void AddAddresses(params string[] addresses)
        {
            m_ToAddresses.AddRange(addresses);
        }

        public List<string> CCAddresses => m_CCAddresses;

        public void AddCCAddresses(params string[] addresses)
        {
            m_CCAddresses.AddRange(addresses);
        }

        public List<string> BCCAddresses => m_BCCAddresses;

        public void AddBCCAddresses(params string[] addresses)
        {
            m_BCCAddresses.AddRange(addresses);
        }
        /// <summary>
        /// Attachments are kept by reference and added to every message that Get builds.
        /// </summary>
        public void AddAttachments(params Attachment[] attachments)
        {
            m_Attachments.AddRange(attachments);
        }

        public void AddFooterImage(Bitmap image)
        {
            // The content id set below must match the img tag that AddFooterImageToBody writes. A
            // second call replaces the earlier image.
            ImageConverter converter = new ImageConverter();
            LinkedResource footerPic = new LinkedResource(new MemoryStream((byte[])converter.ConvertTo(image, typeof(byte[]))));
            footerPic.ContentId = s_FooterAttachmentContentID;
            footerPic.ContentType = new ContentType("image/jpeg");
            m_FooterImage = footerPic;
        }

        public string Subject
        {
            get => m_Subject;
            set => m_Subject = value;
        }

        public string Body
        {
            get => m_Body;
            set => m_Body = value;
        }

        public string FooterText
        {
            get => m_FooterText;
            set => m_FooterText = value;
        }

        public bool IsHTML
        {
            get => m_IsHTML;
            set => m_IsHTML = value;
        }

        public MailMessage Get()
        {
            MailMessage message = new MailMessage();

            // MailAddress needs FromAddress to be set; a null or malformed address throws here.
            message.From = new MailAddress(m_FromAddress);
            message.Subject = m_Subject;
            message.Body = m_Body;
            message.IsBodyHtml = IsHTML;
            // Runs after Body is copied onto the message, so the footer is appended to the message
            // and m_Body stays unchanged; each Get starts again from the original body.
            AddFooterToBody(message);
            foreach (string toAddress in m_ToAddresses)
            {
                // MailAddressCollection.Add parses each string, so a malformed address throws.
                message.To.Add(toAddress);
            }

            foreach (string ccAddress in m_CCAddresses)
            {
                message.CC.Add(ccAddress);
            }

            foreach (string bccAddress in m_BCCAddresses)
            {
                message.Bcc.Add(bccAddress);
            }

            foreach (var attachment in m_Attachments)
            {
                message.Attachments.Add(attachment);
            }

            return message;
        }

        public EmailMessage()
        {
        }

        public EmailMessage(string fromAddress, string subject, string body, params string[] toAddresses)
        {
            m_FromAddress = fromAddress;
            m_Subject = subject;
            m_Body = body;
            // Replaces the empty list with a copy of the given addresses.
            m_ToAddresses = toAddresses.ToList();
        }

        /// <summary>
        /// Example with body "Hi", footer text "Regards", an image and AboveImage: the body becomes
        /// Hi, a break, Regards, a break, then two breaks, the image tag and two more breaks. With
        /// BelowImage the text block comes after the image block. Null footer text adds nothing, so
        /// only the image block appears.
        /// </summary>
        private void AddFooterToBody(MailMessage theMessage)
        {
            // If there is no image, just append a footer
            if (m_FooterImage == null)
            {
                // With no image, only the text is appended and no alternate view is created.
                AddFooterTextToBody(theMessage);
                return;
            }

            if (FooterTextPosition == FooterTextPositons.AboveImage)
            {
                AddFooterTextToBody(theMessage);
                AddFooterImageToBody(theMessage);
            }
            else if (FooterTextPosition == FooterTextPositons.BelowImage)
            {
                AddFooterImageToBody(theMessage);
                AddFooterTextToBody(theMessage);
            }
            else if (FooterTextPosition == FooterTextPositons.None || string.IsNullOrEmpty(m_FooterText))
            {
                // Reached only when the position is neither AboveImage nor BelowImage, so empty
                // text with either of those positions still goes through the branches above.
                AddFooterImageToBody(theMessage);
            }

            // The view is built from the finished body as text/html, whatever IsHTML is set to,
            // and it carries the image so that the cid reference can resolve.
            AlternateView altView = AlternateView.CreateAlternateViewFromString(theMessage.Body, null, "text/html");
            altView.LinkedResources.Add(m_FooterImage);
            theMessage.AlternateViews.Add(altView);

            return;
        }

        private void AddFooterImageToBody(MailMessage theMessage)
        {
            // Uses HTML.LineBreakTag, so the breaks display as line breaks only where the body is
            // shown as HTML.
            theMessage.Body += HTML.LineBreakTag + HTML.LineBreakTag + string.Format(s_ImageContentTag, m_FooterImage.ContentId) + HTML.LineBreakTag + HTML.LineBreakTag;
        }

        private void AddFooterTextToBody(MailMessage theMessage)
        {
            // Null footer text adds nothing; otherwise the text is placed between two breaks.
            theMessage.Body += m_FooterText == null ? System.String.Empty : HTML.LineBreakTag + m_FooterText + HTML.LineBreakTag;
        }
    }
}
