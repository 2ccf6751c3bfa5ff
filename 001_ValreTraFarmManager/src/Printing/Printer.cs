/*
 * Turns JSON data into a printable HTML page by using a WinForms WebBrowser. The constructor
 * copies handlebars.js from the Printing folder beside the entry assembly into the user's
 * application data folder. Generate formats processor.html with the chosen template, writes the
 * result to out.html in that folder and navigates the browser to it. When that page loads, the
 * handler evaluates the JSON as a global context, calls the page's template function for the final
 * HTML, loads it into the browser, deletes out.html and invokes the completion callback. Dispose
 * disposes the browser and deletes the temporary file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace ValreTra.FarmManager.Printing
{
    
	public class Printer : IDisposable
	{
        /// <summary>
        /// Folder containing packed javascript resources
        /// </summary>
        static readonly string ContentFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Printing");

        /// <summary>
        /// path to processor file
        /// </summary>
        readonly string processorFile = Path.Combine(ContentFolder, "processor.html");

        /// <summary>
        /// path tho template file
        /// </summary>
        readonly string templateFile;

        /// <summary>
        /// configured template using javascript in processorFile
        /// </summary>
        string processedTemplateHtml;

        /// <summary>
        /// JSON string of the data contents to process
        /// </summary>
        string json;

        /// <summary>
        /// web browser control used for processing and printing
        /// </summary>
        WebBrowser browser;

        /// <summary>
        /// final html page after processing data, also used for printing
        /// </summary>
        string html;

        /// <summary>
        /// documented composition complete
        /// </summary>
        readonly Action<Printer> completeAction;

        /// <summary>
        /// Temporary page written by Generate and removed after processing or on Dispose.
        /// </summary>
        private readonly string outHtmlFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "out.html");
        public Printer(string template, Action<Printer> completeAction)
        {

            this.completeAction = completeAction;
            templateFile = Path.Combine(ContentFolder, template);
            string handlebarsJsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "handlebars.js");
            // The old copy is deleted first because File.Copy without overwrite throws when the
            // destination exists; File.Delete does not throw for a missing file.
            File.Delete(handlebarsJsFile);
            File.Copy(Path.Combine(ContentFolder, "handlebars.js"), handlebarsJsFile);
        }

        public WebBrowser WebBrowser
        {
            get { return browser; }
        }

        /// <summary>
        /// Returns before the page is processed; the result arrives later through the completion
        /// action, with the final HTML loaded in the given browser.
        /// </summary>
        public void Generate(string data, WebBrowser wb)
        {
            browser = wb;
            json = data;

            PrepareTemplete();
            GeneratePrintDocument();

        }

        private void PrepareTemplete()
        {
            string processor = File.ReadAllText(processorFile);
            string templete = File.ReadAllText(templateFile);
            
            
            // The processor file is the format string, so the template goes in at its {0}
            // placeholder and any literal braces in the processor must be doubled or string.Format
            // throws.
            processedTemplateHtml = string.Format(processor, templete);
           
        }

        private void GeneratePrintDocument()
        {
            Uri uri = GenerateHtmlPage(outHtmlFile, processedTemplateHtml);

            if (null != uri)
            {
                Navigate(browser, uri, ProcessedTempalateCompleted);
            }
        }


		private static Uri GenerateHtmlPage(string filename, string html)
        {
            File.WriteAllText(filename, html, Encoding.UTF8);

            // If the path cannot form an absolute URI the result is null and no navigation
            // happens, so the completion action is never called.
            Uri.TryCreate(Path.GetFullPath(filename), UriKind.Absolute, out Uri uri);

			return uri;
		}

		private static void Navigate(WebBrowser wb, Uri url, WebBrowserDocumentCompletedEventHandler hndl)
		{
			// The handler is attached before navigating so the load event is not missed; if
			// Navigate throws it is detached and the exception rethrown.
			wb.DocumentCompleted += hndl;

			try
			{
				wb.Navigate(url); // keyword (url) as var name
			}
			catch (Exception)
			{
				wb.DocumentCompleted -= hndl; // prevent double event
				throw;
			}
		}

        private void ProcessedTempalateCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            WebBrowser wb = (WebBrowser)sender;
            // Detached first so that the later blank navigation and DocumentText load do not run
            // this handler again.
            wb.DocumentCompleted -= this.ProcessedTempalateCompleted;
            

			// The JSON text is spliced into script source, so it must be a valid JavaScript
			// expression.
			string script = string.Format("context = {0}", json);

			wb.Document.InvokeScript("eval", new object[] { script });
			// The page must define a global template function returning a string, since its result
			// is cast to string.
			html = (string)wb.Document.InvokeScript("template");

            // The browser is cleared to an empty document before the generated HTML is assigned as
            // its content.
            wb.Navigate("about:blank");
            if (wb.Document != null)
            {
                wb.Document.Write(string.Empty);
            }
            wb.DocumentText = html;

            // delete the temp file
            DeleteFile();

			// invoke caller's completed action
			if (completeAction != null)
				completeAction(this);
		}


        /// <summary>
        /// A failed delete is written to the console and not rethrown.
        /// </summary>
        private void DeleteFile()
        {
            if (File.Exists(outHtmlFile))
            {
                try
                {
                    File.Delete(outHtmlFile);
                }
                catch (Exception ex)
                {

                    System.Console.Write(string.Format("Delete html file {0}", ex.Message));
                }

            }
        }
        public void Dispose()
        {
            if (browser != null)
            {
                browser.Dispose();
                browser = null;
            }

            DeleteFile();
		}
	}
}
