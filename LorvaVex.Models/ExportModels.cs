using EvoPdf.HtmlToPdf;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Web;
using LorvaVex.SharedLibrary;

namespace LorvaVex.Models
{
    /// <summary>
    /// Builds PDFs from plan HTML and sends HTML e-mail on a pool thread; each call makes its own
    /// converter and SMTP client.
    /// </summary>
    public class ExportModels
    {
        /// <summary>
        /// Returns the whole PDF in memory; relative links and images in the HTML resolve against
        /// the current request's host.
        /// </summary>
        public Byte[] ConvertHTMLToPDF(String htmlInput)
        {
            var converter = new PdfConverter { LicenseKey = "YOUR-EVOPDF-LICENSE-KEY" };

            // Needs a live request, since HttpContext.Current is null outside one. Scheme, host
            // and port only, with https turned into http, so the converter fetches page resources
            // over plain http.
            string rootURL = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority).Replace("https", "http");

            // conversion options
            converter.PdfDocumentOptions.PdfPageSize = PdfPageSize.Letter;
            converter.PdfDocumentOptions.PdfCompressionLevel = PdfCompressionLevel.Normal;
            converter.PdfDocumentOptions.PdfPageOrientation = PdfPageOrientation.Portrait;
            // set a standard so that everything is ok width-wise
            converter.PdfDocumentOptions.LeftMargin = 36;
            converter.PdfDocumentOptions.RightMargin = 36;
            converter.PdfDocumentOptions.TopMargin = 36;
            converter.PdfDocumentOptions.ShowHeader = false;
            converter.PdfDocumentOptions.ShowFooter = true;
            // The footer band is 100 points tall and holds both the page-number text and the HTML
            // notice below, so shrinking it can clip the notice.
            converter.PdfFooterOptions.FooterHeight = 100;

            // &p; and &P; are filled by the converter with the current page and total pages,
            // giving "Page 2 of 5".
            converter.PdfFooterOptions.TextArea = new TextArea(x: 0,
                y: 6, text: "Page &p; of &P; ",
                font: new Font(
                    family: new FontFamily(name: "Helvetica"),
                    emSize: 9,
                    unit: GraphicsUnit.Point)
            );
            converter.PdfFooterOptions.TextArea.EmbedTextFont = true;

            // The creation date is taken when the PDF is built, in server local time, e.g.
            // "Created March 04, 2024".
            converter.PdfFooterOptions.HtmlToPdfArea = new HtmlToPdfArea("<div style='width: 100%; text-align: right; font-family: Helvetica;'>Created " + DateTime.Now.ToString("MMMM dd, yyyy") + "</div><div style='width: 100%; color: #787f8c; font-family: Helvetica;'><br/>EXAMPLE HOSPITALITY CONFIDENTIAL AND PROPRIETARY INFORMATION. The contents of this material are confidential and proprietary to Example Hospitality Group, LLC and may not be reproduced, disclosed, distributed or used without the express permission of an authorized representative of Example Hospitality. Any other use is expressly prohibited.</div>", rootURL);
            converter.PdfFooterOptions.HtmlToPdfArea.EmbedFonts = true;

            converter.PdfDocumentOptions.FitWidth = true;
            // Avoid some issue with text getting cut off when being converted.
            converter.PdfDocumentOptions.EmbedFonts = true;
            converter.PdfDocumentOptions.LiveUrlsEnabled = true;
            // disable javascript so we are able to better control the options.
            converter.JavaScriptEnabled = false;
            // Disable jpeg compression so text stays crisp
            converter.PdfDocumentOptions.JpegCompressionEnabled = false;

            // The same root URL is passed as the base URL for the body so it resolves like the
            // footer.
            var bytes = converter.GetPdfBytesFromHtmlString(htmlInput, rootURL);
            return bytes;
        }

        /// <summary>
        /// Send email.
        /// </summary>
        /// <param name="sendTo">the email to send the email to</param>
        /// <param name="subject">subject line of the email</param>
        /// <param name="emailBody">html body of the email</param>
        /// <param name="filePathAttachment">optional path of file to be attached</param>

        public void SendEmail(string sendTo, string subject, string emailBody, string filePathAttachment = "", string logoPath = "")
        {
            // This only catches failures in queuing the work item; errors inside the lambda run on
            // a pool thread, are caught and logged there and never reach the caller.
            try
            {
                // The method returns at once; the caller learns nothing about success, and the
                // SMTP send itself is asynchronous as well.
                ThreadPool.QueueUserWorkItem(task =>
                {
                    try
                    {
                        string emailFrom = WebAppConfig.EmailFrom;
                        string emailHost = WebAppConfig.EmailHost;
                        string emailHostUser = WebAppConfig.EmailHostUser;
                        string emailHostPass = WebAppConfig.EmailHostPassword;
                        // Throws on the pool thread, and is logged, if the port or SSL settings are
                        // not numeric or boolean text.
                        int emailHostPort = Convert.ToInt32(WebAppConfig.EmailHostPort);
                        bool emailUseSSL = Convert.ToBoolean(WebAppConfig.EmailUseSSL);

                        var mail = new MailMessage();
                        mail.From = new MailAddress(emailFrom);
                        mail.To.Add(sendTo);
                        mail.Subject = subject;
                        mail.Body = emailBody;
                        mail.IsBodyHtml = true;

                        if (filePathAttachment != "")
                        {
                            // The stream stays open past this method; the completion callback disposes
                            // the message and reads this file's name back from the stream.
                            FileStream fs = new FileStream(filePathAttachment, FileMode.Open);
                            mail.Attachments.Add(new Attachment(fs, Path.GetFileName(filePathAttachment), "application/pdf"));
                        }

                        // The logo is sent as a linked resource, so the body HTML must reference it as
                        // cid:MILDLogo. The HTML is also added as an alternate view, which is then the
                        // part that carries the logo.
                        if (logoPath != "")
                        {
                            AlternateView htmlView = AlternateView.CreateAlternateViewFromString(emailBody, Encoding.UTF8, "text/html");
                            LinkedResource logo = new LinkedResource(logoPath, "image/jpeg");
                            logo.ContentId = "MILDLogo";
                            htmlView.LinkedResources.Add(logo);
                            mail.AlternateViews.Add(htmlView);
                        }

                        var smtpClient = new SmtpClient(emailHost)
                        {
                            Port = emailHostPort,
                            Credentials = new System.Net.NetworkCredential(emailHostUser, emailHostPass)
                        };
                        smtpClient.SendCompleted += SendEmailCompletedCallback;
                        smtpClient.EnableSsl = emailUseSSL;

                        // The message is passed as user state so the callback can dispose it and find
                        // the attachment to delete.
                        smtpClient.SendAsync(mail, mail);
                    }
                    catch (Exception ex)
                    {
                        DiagLog.Write("ExportModels.SendEmail: " + ex.Message);
                    }
                });
            }
            catch (Exception ex)
            {
                DiagLog.Write("ExportModels.SendEmail: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs when the SMTP send ends; it releases the message and the SMTP client, and removes
        /// the attachment file only after a send with no error.
        /// </summary>
        private void SendEmailCompletedCallback(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                MailMessage message = (MailMessage)e.UserState;
                // The name is read before Dispose, which closes the attachment stream. It is null
                // when there is no file attachment, and File.Exists(null) is false.
                string filePathAttachment = message.Attachments.Select(a => a.ContentStream).OfType<FileStream>().Select(fs => fs.Name).FirstOrDefault();

                if (message != null)
                {
                    message.Dispose();
                }
                ((SmtpClient)sender).Dispose();

                if (e.Cancelled)
                {
                    DiagLog.Write("ExportModels.SendEmailCompleted: Cancelled");
                }
                if (e.Error != null)
                {
                    DiagLog.Write("ExportModels.SendEmailCompleted: " + e.Error.ToString() + (e.Error.InnerException != null ? ": " + e.Error.InnerException.ToString() : ""));
                }
                else
                {
                    // The file is kept when the send failed, so it is still on disk for a retry or
                    // inspection.
                    if (File.Exists(filePathAttachment))
                    {
                        File.Delete(filePathAttachment);
                    }
                }
            }
            catch (Exception ex)
            {
                DiagLog.Write("ExportModels.SendEmailCompleted: " + ex.Message);
            }
        }

    }
}
