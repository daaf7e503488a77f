/*
 * Windows Forms control, hosted through DotNetForm, that shows web content in an embedded browser.
 * The constructor only stores the content, its type and the script-error flag. InitComponents then
 * creates the browser and, depending on the type, navigates to a URL, sets raw HTML, or wraps the
 * content in an HTML page with an object and embed player of a fixed size. An unknown content type
 * throws ArgumentOutOfRangeException.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SAPbouiCOM;
using SBO.AddonLogic.Model;
using SBO.UI;

namespace SBO.AddonLogic.View
{
    public class WebBrowser : DotNetForm
    {
        #region Fields

        /// <summary>
        /// Meaning depends on _contentType: a URL to navigate to, a video address to embed, or HTML
        /// to show as it is.
        /// </summary>
        private readonly string _content;

        private readonly ContentType _contentType;
        /// <summary>
        /// Copied to ScriptErrorsSuppressed once the browser exists; it defaults to false in the
        /// constructor.
        /// </summary>
        private readonly bool _suppressScriptErrors;
        private IContainer components;

        /// <summary>
        /// Created in InitializeComponent, so it is null until InitComponents runs.
        /// </summary>
        private System.Windows.Forms.WebBrowser webBrowserEmbedded;

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores values; no browser exists until InitComponents runs.
        /// </summary>
        public WebBrowser(string content, ContentType contentType, bool suppressScriptErrors = false)
        {
            _content = content;
            _contentType = contentType;
            _suppressScriptErrors = suppressScriptErrors;
        }

        #endregion

        #region Methods

        protected override void InitComponents()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which creates webBrowserEmbedded; before that
            // the field is null.
            webBrowserEmbedded.ScriptErrorsSuppressed = _suppressScriptErrors;
            switch (_contentType)
            {
                // The only case that navigates; the remaining cases set DocumentText.
                case ContentType.Url:
                    webBrowserEmbedded.Navigate(_content);
                    break;
                // Sidebar player of 255 by 191 with scroll bars off. The address is used twice,
                // with "?version=3&amp;hl=en_GB" appended to each; for content V the markup gets
                // V?version=3&amp;hl=en_GB, where &amp; is the HTML escape for &.
                case ContentType.EmbeddedHelpSidebarYouTubeVideo:
                    webBrowserEmbedded.ScrollBarsEnabled = false;
                    // Empty or null content leaves the browser without a document.
                    if (!string.IsNullOrEmpty(_content))
                        webBrowserEmbedded.DocumentText =
                            @"<html><body leftmargin=""0"" topmargin=""0"" marginwidth=""0"" marginheight=""0""><object width=""255"" height=""191""><param name=""movie"" value=""" +
                            _content +
                            @"?version=3&amp;hl=en_GB""></param><param name=""allowFullScreen"" value=""true""></param><param name=""allowscriptaccess"" value=""always""></param><embed src=""" + _content +
                            @"?version=3&amp;hl=en_GB"" type=""application/x-shockwave-flash"" width=""255"" height=""191"" allowscriptaccess=""always"" allowfullscreen=""true""></embed></object></body></html>";
                    break;
                // Same markup as the sidebar case, with a player of 480 by 360.
                case ContentType.EmbeddedYouTubeVideoSmall:
                    webBrowserEmbedded.ScrollBarsEnabled = false;
                    if (!string.IsNullOrEmpty(_content))
                        webBrowserEmbedded.DocumentText =
                            @"<html><body leftmargin=""0"" topmargin=""0"" marginwidth=""0"" marginheight=""0""><object width=""480"" height=""360""><param name=""movie"" value=""" +
                            _content +
                            @"?version=3&amp;hl=en_GB""></param><param name=""allowFullScreen"" value=""true""></param><param name=""allowscriptaccess"" value=""always""></param><embed src=""" + _content +
                            @"?version=3&amp;hl=en_GB"" type=""application/x-shockwave-flash"" width=""480"" height=""360"" allowscriptaccess=""always"" allowfullscreen=""true""></embed></object></body></html>";
                    break;
                // Same markup again, with a player of 640 by 480.
                case ContentType.EmbeddedYouTubeVideoMedium:
                    webBrowserEmbedded.ScrollBarsEnabled = false;
                    if (!string.IsNullOrEmpty(_content))
                        webBrowserEmbedded.DocumentText =
                            @"<html><body leftmargin=""0"" topmargin=""0"" marginwidth=""0"" marginheight=""0""><object width=""640"" height=""480""><param name=""movie"" value=""" +
                            _content +
                            @"?version=3&amp;hl=en_GB""></param><param name=""allowFullScreen"" value=""true""></param><param name=""allowscriptaccess"" value=""always""></param><embed src=""" + _content +
                            @"?version=3&amp;hl=en_GB"" type=""application/x-shockwave-flash"" width=""640"" height=""480"" allowscriptaccess=""always"" allowfullscreen=""true""></embed></object></body></html>";
                    break;
                // Content is shown exactly as given, with no wrapper.
                case ContentType.RawHtml:
                    webBrowserEmbedded.DocumentText = _content;
                    break;
                // Any ContentType value not handled above throws when the control is initialized.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        /// <summary>
        /// Disposes the components container, when there is one, before the base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.webBrowserEmbedded = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowserEmbedded
            // 
            this.webBrowserEmbedded.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowserEmbedded.Location = new System.Drawing.Point(0, 0);
            this.webBrowserEmbedded.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowserEmbedded.Name = "webBrowserEmbedded";
            this.webBrowserEmbedded.Size = new System.Drawing.Size(857, 643);
            this.webBrowserEmbedded.TabIndex = 0;
            // 
            // WebBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.webBrowserEmbedded);
            this.Name = "WebBrowser";
            this.Size = new System.Drawing.Size(857, 643);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
