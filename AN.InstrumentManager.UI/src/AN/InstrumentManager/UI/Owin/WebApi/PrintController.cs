/*
 * Printing endpoints under api/print, backed by an injected print service. The page-size and image
 * actions first check the printer setup and return 404 with a text body if it is invalid. Images
 * arrive as base64 strings and SVGs as XML strings; each is decoded into a list before a single
 * print call that receives a landscape flag. Bad input maps to 400 and any other failure to 500.
 */
using AN.InstrumentManager.UI.Extensions;
using AN.InstrumentManager.UI.Services.Print;
using AN.InstrumentManager.UI.ViewModels;
using Svg;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Xml;

namespace AN.InstrumentManager.UI.Owin.WebApi
{
    [RoutePrefix("api/print")]
    public class PrintController : ApiController
    {
        /// <summary>
        /// Supplied through the Web API dependency resolver configured in WebApiConfig.
        /// </summary>
        private readonly IPrintService _printService;

        public PrintController(IPrintService printService)
        {
            _printService = printService;
        }

        [HttpGet]
        [Route("pagesize")]
        public IHttpActionResult GetPageSize()
        {
            try
            {
                // Only PrinterNotValidException is turned into a response. Any other exception
                // from this check propagates.
                _printService.EnsurePrinterSetupValid();  
            }
            catch (PrinterNotValidException)
            {
                return ResponseMessage(new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("Printer setup not found") });
            }

            var paperSize = _printService.GetCurrentPaperSize();

            // A plain 404 with no body separates "no current paper size" from the "Printer setup
            // not found" response.
            if(!paperSize.HasValue)
            {
                return NotFound();
            }

            // Width and Height are copied unchanged into SizeX and SizeY.
            var viewModel = new PrintPageSizeViewModel
            {
                SizeX = paperSize.Value.Width,
                SizeY = paperSize.Value.Height
            };

            return Ok(viewModel);
        }

        [HttpPost]
        [Route("page/img")]
        public IHttpActionResult PrintImagePage([FromBody] PrintImageLabelRequest request)
        {
            try
            {
                _printService.EnsurePrinterSetupValid();
            }
            catch (PrinterNotValidException)
            {
                return ResponseMessage(new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("Printer setup not found") });
            }

            // A null request or a null page list returns 400. An empty list is passed on to the
            // print service.
            if (request?.PagesBase64 == null)
            {
                return BadRequest();
            }

            try
            {
                // ToList decodes every page before printing starts, so one bad page rejects the
                // whole job and nothing is printed.
                var images = request.PagesBase64
                    .Select(Base64ToImage)
                    .ToList();

                _printService.PrintImage(images, request.Orientation == PrintOrientationViewModel.Landscape);

                return Ok();
            }
            catch (FormatException)
            {
                // Convert.FromBase64String throws FormatException for text that is not valid
                // base64.
                return BadRequest();
            }
            catch (ArgumentException)
            {
                // Image.FromStream throws ArgumentException when the bytes are not a readable
                // image.
                return BadRequest();
            }
            catch (Exception)
            {
                return InternalServerError();
            }
        }

        [HttpPost]
        [Route("page/svg")]
        public IHttpActionResult PrintSvgPage([FromBody] PrintSvgLabelRequest request)
        {
            // This action goes straight to input validation and performs no printer setup check.
            if (request?.SvgDocs == null)
            {
                return BadRequest();
            }

            try
            {
                var documents = new List<SvgDocument>();
                foreach (var svg in request.SvgDocs)
                {
                    // With a null resolver, external references such as DTDs are not fetched while
                    // the markup loads.
                    var xml = new XmlDocument { XmlResolver = null };
                    xml.LoadXml(svg);
                    // All documents are parsed before printing, so malformed markup in any one of
                    // them stops the whole job.
                    documents.Add(SvgDocument.Open(xml));
                }
                _printService.PrintSvg(documents, request.Orientation == PrintOrientationViewModel.Landscape);

                return Ok();
            }
            catch (XmlException)
            {
                // Malformed XML returns 400. Errors raised by SvgDocument.Open or by printing fall
                // through to the 500 branch.
                return BadRequest();
            }
            catch (Exception)
            {
                return InternalServerError();
            }
        }

        private Image Base64ToImage(string base64)
        {
            // Decodes the base64 string to bytes and reads an image from an in-memory stream over
            // them.
            return Image.FromStream(new MemoryStream(Convert.FromBase64String(base64)));
        }
    }
}
