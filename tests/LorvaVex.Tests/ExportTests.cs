using System;
using System.IO;
using System.Web;
using LorvaVex.Models;
using Xunit;

namespace LorvaVex.Tests
{
    public class ExportTests
    {
        [Fact]
        public void PdfIsRefusedByTheRenderersLicenceCheck()
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1:8080/LearningPlan/BuildPlan", ""), new HttpResponse(TextWriter.Null));
            try
            {
                var refusal = Assert.ThrowsAny<Exception>(() => new ExportModels().ConvertHTMLToPDF("<p>plan</p>"));
                Assert.Contains("license key", refusal.Message);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }
    }
}
