/*
 * Prints one label from a JSON payload. Print reads the default printer and paper-size name from
 * application settings and gives up, with a log entry and a tray notification, when either is
 * unusable. It then sets a landscape page with zero margins, converts the JSON into the model
 * chosen by LabelType and subscribes one drawing handler to PrintPage before calling Print. Each
 * handler lays out its label with GDI+ in two columns or centred rows, picking font sizes through
 * the shared FindMaxFontSize helpers, which only shrink a starting size until text fits a width or
 * rows fit a height. Truncate, GetCodes and CreateWorkOrderNumberString shorten strings with an
 * ellipsis to fit the space they are given.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Extensions;
using AN.InstrumentManager.UI.Helpers.LabelGenerators;
using AN.InstrumentManager.UI.PrintModels;
using AN.InstrumentManager.UI.Properties;
using AN.IM.Shared.Logger;
using Newtonsoft.Json;

namespace AN.InstrumentManager.UI.Helpers
{
	/// <summary>
	/// Keeps no state: each Print call builds its own PrintDocument, fonts and layout, and nothing
	/// survives between calls.
	/// </summary>
	public static class PrintHelper
	{
		#region Public Methods

		/// <summary>
		/// Returns without printing in these cases: the printer name is empty or invalid, the paper
		/// name from settings is null or not offered by that printer, or the JSON for a Formula,
		/// MixLite, Mix or Distributor label fails to convert. Each case first logs and notifies. A
		/// value outside the switch subscribes no label handler, yet Print is still called.
		/// </summary>
		public static void Print(string json, LabelType labelType, ILogger logger)
		{
			logger.LogInfo("Start");
			// Both values are read from settings on every call, so a changed default printer or
			// format takes effect on the next print.
			var printerName = Settings.Default.DefaultPrinter;
			var printFormat = Settings.Default.DefaultPrintFormat;
			using (var printDocument = new PrintDocument())
			{
				//Check settings validity
				logger.LogInfo("Checking settings Validity");
				// The name must be assigned before IsValid is read, because IsValid reports on the
				// printer currently named in PrinterSettings.
				printDocument.PrinterSettings.PrinterName = printerName;
				if (string.IsNullOrEmpty(printerName) ||
					!printDocument.PrinterSettings.IsValid)
				{
					string message = "You first need to set a valid printer";
					logger.LogWarning(message);
					MessageHelper.NotifyTrayUI(message, System.Diagnostics.EventLogEntryType.Warning);
					return;
				}

				var printFormatAvailable = false;
				PaperSize printFormatToSet = null;
				// The first paper size whose PaperName equals the setting exactly, using ordinal
				// and case-sensitive string equality, is kept.
				foreach (PaperSize size in printDocument.PrinterSettings.PaperSizes)
				{
					if (size.PaperName == printFormat)
					{
						printFormatAvailable = true;
						printFormatToSet = size;
						break;
					}
				}

				if (printFormat == null ||
					!printFormatAvailable)
				{
					string message = "You first need to set a valid print format";
					logger.LogWarning(message);
					MessageHelper.NotifyTrayUI(message, System.Diagnostics.EventLogEntryType.Warning);
					return;
				}
				logger.LogInfo("Settings valid");
				// Landscape makes MarginBounds report the rotated page, and zero margins make
				// MarginBounds cover the whole page; the handlers subtract twice the hard margins
				// themselves to get their printWidth and printHeight.
				printDocument.DefaultPageSettings.PaperSize = printFormatToSet;
				printDocument.DefaultPageSettings.Landscape = true;
				printDocument.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
				// Mono's printing Graphics draws text in points (1/72 in) although it reports PageUnit
				// Display; the handlers lay out in hundredths of an inch, as on Windows.
				if (Type.GetType("Mono.Runtime") != null)
				{
					// Subscribed before any label handler, so the scale is in place when that
					// handler draws; a multicast event invokes its handlers in subscription order.
					printDocument.PrintPage += (sender, e) => e.Graphics.ScaleTransform(0.72f, 0.72f);
				}

				logger.LogInfo("Start data conversion");
				// Each case converts into a local that the subscribed lambda captures, so the
				// model is kept alive until the PrintPage events raised by Print have run.
				switch (labelType)
				{
					case LabelType.Formula:
						FormulaLabel formulaLbl;
						try
						{
							formulaLbl = FormulaLabel.ConvertFromJson(json);
						}
						catch (Exception ex)
						{
							string message = "An error occurred while processing the formula data";
							logger.LogError(message, ex);
							MessageHelper.NotifyTrayUI(message, System.Diagnostics.EventLogEntryType.Error);
							return;
						}

						printDocument.PrintPage += (sender, e) => FormulaLabelHandler(sender, e, formulaLbl);
						break;
					case LabelType.MixLite:
						MixLiteLabel mixLiteLbl;
						try
						{
							mixLiteLbl = MixLiteLabel.ConvertFromJson(json);
						}
						catch (Exception ex)
						{
							string message = "An error occurred while processing the mix label data";
							logger.LogError(message, ex);
							MessageHelper.NotifyTrayUI(message, System.Diagnostics.EventLogEntryType.Error);
							return;
						}

						printDocument.PrintPage += (sender, e) => MixLiteLabelHandler(sender, e, mixLiteLbl);
						break;
					case LabelType.Mix:
						MixLabel mixLbl;
						try
						{
							mixLbl = MixLabel.ConvertFromJson(json);
						}
						catch (Exception ex)
						{
							string message = "An error occurred while processing the mix label data";
							logger.LogError(message, ex);
							MessageHelper.NotifyTrayUI(message, System.Diagnostics.EventLogEntryType.Error);
							return;
						}

						printDocument.PrintPage += (sender, e) => MixLabelHandler(sender, e, mixLbl);
						break;
					case LabelType.Distributor:
						DistributorLabel distributorLbl;
						try
						{
							distributorLbl = DistributorLabel.ConvertFromJson(json);
						}
						catch (Exception ex)
						{
							string message = "An error occurred while processing the distributor label data";
							logger.LogError(message, ex);
							MessageHelper.NotifyTrayUI(message, System.Diagnostics.EventLogEntryType.Error);
							return;
						}

						printDocument.PrintPage += (sender, e) =>
							DistributorLabelHandler(sender, e, distributorLbl);
						break;

					case LabelType.CommercialProductFormula:
						CommercialProductFormulaLabel comProdFormLbl;

						// Unlike the four cases above, this case and the two after it rethrow
						// after logging and notifying, so the exception leaves Print and the using
						// block disposes the document.
						try
						{
							comProdFormLbl = CommercialProductFormulaLabel.ConvertFromJson(json);
						}
						catch (Exception ex)
						{
							string message = "An error occurred while processing the formula label data";
							logger.LogError(message, ex);
							MessageHelper.NotifyTrayUI(message, System.Diagnostics.EventLogEntryType.Error);
							throw;
						}

						printDocument.PrintPage += (sender, e) =>
							CommercialProductFormulaLabelHandler(sender, e, comProdFormLbl);
						break;

					case LabelType.CommercialProductMix:
						CommercialProductMixLabel comProdMixLbl;

						try
						{
							comProdMixLbl = CommercialProductMixLabel.ConvertFromJson(json);
						}
						catch (Exception ex)
						{
							string message = "An error occurred while processing the formula label data";
							logger.LogError(message, ex);
							MessageHelper.NotifyTrayUI(message, System.Diagnostics.EventLogEntryType.Error);
							throw;
						}

						printDocument.PrintPage += (sender, e) =>
							CommercialProductMixLabelHandler(sender, e, comProdMixLbl);
						break;

					case LabelType.UfiCode:
						UfiLabel ufiLabel;

						try
						{
							// Json.NET returns null for input such as the JSON literal null; that
							// is turned into an exception here so it takes the same log, notify
							// and rethrow path as a parse error.
							ufiLabel = JsonConvert.DeserializeObject<UfiLabel>(json);
							if (ufiLabel == null)
							{
								throw new JsonSerializationException("Could not deserialize ufiCode, result is null");
							}
						}
						catch (Exception ex)
						{
							var message = "An error occurred while processing the ufi label data";
							logger.LogError(message, ex);
							MessageHelper.NotifyTrayUI(message, System.Diagnostics.EventLogEntryType.Error);
							throw;
						}

						printDocument.PrintPage += (sender, args) =>
						{
							// A new UfiGenerator is built on each PrintPage event, passing Tahoma
							// and 12, and renders onto that page's Graphics.
							var generator = new UfiGenerator(sender, args, ufiLabel, "Tahoma", 12);
							generator.Render(args.Graphics);
						};
						break;
				}

				logger.LogInfo("Data converted");
				logger.LogInfo($"Printing on {printerName}");
				// The PrintDocument is disposed when the using block ends, after Print has
				// returned.
				printDocument.Print();
				logger.LogInfo("Finish");
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Draws the formula label in two halves. The left column stacks product line, amount, one
		/// row per toner weight and the total. The right column restarts at the top and
		/// right-aligns colour, codes, original, date, layer or primer, and the optional price
		/// lines. The row count for font fitting is toner count plus 4 with a floor of 10; for
		/// example, 3 toners give max(7, 10) = 10 rows, so short formulas keep the size a ten-row
		/// label would get.
		/// </summary>
		private static void FormulaLabelHandler(
			object sender,
			PrintPageEventArgs args,
			FormulaLabel label)
		{

			var x = args.MarginBounds.Left;
			var y = args.MarginBounds.Top;
			// Hard margins are subtracted twice, once for each side, from the landscape margin
			// bounds.
			var printHeight = args.MarginBounds.Height - (2 * (int)args.PageSettings.HardMarginY);
			var printWidth = args.MarginBounds.Width - (2 * (int)args.PageSettings.HardMarginX);
			var brush = Brushes.Black;
			var g = args.Graphics;
			var halfWidth = printWidth / 2;
			var nrOfLines = Math.Max(label.tonerWeights.Count + 4, 10);
			int fontSize = 12;
			var fontFamily = "Tahoma";
			// Only shrinks: 12 is the upper bound, and the bold font's Height times the row count
			// must fit within printHeight.
			fontSize = FindMaxFontSizeBasedOnHeight(g, fontFamily, fontSize, FontStyle.Bold, printHeight, nrOfLines);

			var regularBigFont = new Font(fontFamily, fontSize, FontStyle.Bold);
			var smallFont = new Font(fontFamily, fontSize);

			//Codes based on the smallFont
			var codes = GetCodes(label.codes, smallFont, printWidth, g);
			//We start with the left side
			g.DrawString(Truncate(g, smallFont, label.productline, printWidth / 2), regularBigFont, brush, x, y);
			// Rows advance by the bold font's height even after lines drawn in the regular font,
			// so both columns share one row pitch.
			y += regularBigFont.Height * 1;
			// When codes exist, the left column skips a row to line up with the codes row that the
			// right column draws second.
			if (!string.IsNullOrWhiteSpace(codes))
			{
				y += regularBigFont.Height;
			}

			g.DrawString(string.Format("{0:0.00} {1}", label.amount, label.unit), regularBigFont, brush, x, y);
			y += regularBigFont.Height;

			foreach (var tw in label.tonerWeights)
			{
				string leftText = tw.name + " " + tw.description,
					rightText = $"  {tw.weight:0.0}{tw.unit}";

				// The weight text is measured first so the name and description get what is left
				// of the half width; for example, halfWidth 300 and a weight 60 wide leave 240 for
				// the left text, which Truncate cuts with an ellipsis.
				var wRT = (int)g.MeasureString(rightText, smallFont).Width;
				var maxW = halfWidth - wRT;
				leftText = Truncate(g, smallFont, leftText, maxW, true);

				g.DrawString(leftText, smallFont, brush, x, y);
				// Weights are right-aligned against halfWidth, so they end at the middle of the
				// printable width, while the right column ends at printWidth.
				g.DrawString(rightText, smallFont, brush, halfWidth - g.MeasureString(rightText, smallFont).Width, y);
				y += regularBigFont.Height * 1;
			}

			g.DrawString(label.total.name ?? "", regularBigFont, brush, x, y);
			g.DrawString(
				$"{label.total.weight:0.0}{label.total.unit}", regularBigFont, brush,
				halfWidth - g.MeasureString($"{label.total.weight:0.0}{label.total.unit}", smallFont).Width, y);

			//Reset y
			y = args.MarginBounds.Top;
			//Switch x to the right edge
			x = printWidth;
			// From here x is the right edge, and every string is placed at x minus its measured
			// width so that it ends flush right.
			string colorName = label.color + " " + label.colorDescription;
			var truncatedColorName = Truncate(g, smallFont, colorName, printWidth / 2);
			g.DrawString(truncatedColorName, smallFont, brush,
				x - g.MeasureString(truncatedColorName, smallFont).Width, y);
			y += regularBigFont.Height;
			if (!string.IsNullOrWhiteSpace(codes))
			{
				g.DrawString(codes, smallFont, brush, x - g.MeasureString(codes, smallFont).Width, y);
				y += regularBigFont.Height;
			}

			g.DrawString(label.original, smallFont, brush, x - g.MeasureString(label.original, smallFont).Width, y);
			// The three advances leave two empty rows between the original and the date.
			y += regularBigFont.Height;
			y += regularBigFont.Height;
			y += regularBigFont.Height;

			// The MMM pattern uses the current culture's abbreviated month names.
			var formulaDate = label.formulaDate.ToString("MMM dd, yyyy");
			g.DrawString(formulaDate, smallFont, brush, x - g.MeasureString(formulaDate, smallFont).Width, y);
			y += regularBigFont.Height;
			// A primer label shows the primer text in place of the layer name and number, on the
			// same row.
			if (label.isPrimer)
			{
				g.DrawString(label.primer, smallFont, brush, x - g.MeasureString(label.primer, smallFont).Width, y);
			}
			else
			{
				g.DrawString($"{label.layer} {label.layerNumber}", smallFont, brush,
					x - g.MeasureString($"{label.layer} {label.layerNumber}", smallFont).Width, y);
			}

			// Each optional price line moves down one row only when it is shown, so hidden prices
			// leave no gap.
			if (label.showPrice)
			{
				y += regularBigFont.Height;
				g.DrawString(
					label.priceGroup, smallFont, brush, x - g.MeasureString(label.priceGroup, smallFont).Width, y);
			}

			if (label.showLayerPrice)
			{
				y += regularBigFont.Height;
				g.DrawString(label.layerPrice.label + " " + label.layerPrice.value.ToString("0.00"), smallFont, brush,
					x - g.MeasureString(label.layerPrice.label + " " + label.layerPrice.value.ToString("0.00"), smallFont).Width, y);
			}
		}


		/// <summary>
		/// Uses the formula label's two-column layout with fewer fields. The left column has the
		/// amount, one row per component and the total; the right column has the description and,
		/// when showPrice is set, the price. The font size is the smallest of three fits:
		/// components plus 3 rows against printHeight, the description against printWidth, and the
		/// longest component line against printWidth.
		/// </summary>
		private static void CommercialProductFormulaLabelHandler(
			object sender,
			PrintPageEventArgs args,
			CommercialProductFormulaLabel label)
		{
			var x = args.MarginBounds.Left;
			var y = args.MarginBounds.Top;
			var printHeight = args.MarginBounds.Height - (2 * (int)args.PageSettings.HardMarginY);
			var printWidth = args.MarginBounds.Width - (2 * (int)args.PageSettings.HardMarginX);
			var brush = Brushes.Black;
			var graphics = args.Graphics;
			var halfWidth = printWidth / 2;
			var nrOfLines = label.componentWeights.Count + 3;
			int fontSize = 12;
			var fontFamily = "Tahoma";

			// Prepare font size based on length
			var c = label.componentWeights.OrderByDescending(component => component.name.Length + component.weight.ToString(System.Globalization.CultureInfo.InvariantCulture).Length + component.unit.Length).FirstOrDefault();
			// The widest line is chosen by character count over name, invariant-formatted weight
			// and unit, not by measured width. With no components, c is null and the description
			// is measured a second time instead.
			var maxHeightFontSize = FindMaxFontSizeBasedOnHeight(graphics, fontFamily, fontSize, FontStyle.Bold, printHeight, nrOfLines);
			var widthFontSize = FindMaxFontSizeBasedOnWidth(graphics, fontFamily, fontSize, FontStyle.Bold, printWidth, label.description ?? "");
			var biggestLineFontSize = FindMaxFontSizeBasedOnWidth(graphics, fontFamily, fontSize, FontStyle.Bold, printWidth, c != null ? $"{c.name} {c.weight} {c.unit}" : label.description ?? "");
			// For example, a height fit of 11, a description fit of 12 and a longest-line fit of 9
			// give 9 for both fonts on the label.
			fontSize = Math.Min(maxHeightFontSize, Math.Min(widthFontSize, biggestLineFontSize));
			var regularBigFont = new Font(fontFamily, fontSize, FontStyle.Bold);
			var smallFont = new Font(fontFamily, fontSize);

			//We start with the left side
			graphics.DrawString($"{label.amount:0.00} {label.unit}", regularBigFont, brush, x, y);
			y += regularBigFont.Height * 1;

			foreach (var tw in label.componentWeights)
			{
				var leftText = tw.name ?? "";
				var rightText = $"{tw.weight:0.0}{tw.unit}";

				var wRT = (int)graphics.MeasureString(rightText, smallFont).Width;
				var maxW = halfWidth - wRT;
				leftText = Truncate(graphics, smallFont, leftText, maxW);

				graphics.DrawString(leftText, smallFont, brush, x, y);
				graphics.DrawString(rightText, smallFont, brush, halfWidth - graphics.MeasureString(rightText, smallFont).Width, y);
				y += regularBigFont.Height * 1;
			}

			graphics.DrawString(label.total.name ?? "", regularBigFont, brush, x, y);
			graphics.DrawString(
				$"{label.total.weight:0.0}{label.total.unit}", regularBigFont, brush,
				halfWidth - graphics.MeasureString($"{label.total.weight:0.0}{label.total.unit}", smallFont).Width,
				y);

			//Reset y
			y = args.MarginBounds.Top;
			//Switch x to the right edge
			x = printWidth;
			graphics.DrawString(label.description ?? "", smallFont, brush, x - graphics.MeasureString(label.description ?? "", smallFont).Width, y);
			y += regularBigFont.Height;
			// These two advances, plus one more inside the price branch, put the price on the
			// fourth row, leaving two blank rows under the description.
			y += regularBigFont.Height;
			if (label.showPrice)
			{
				y += regularBigFont.Height;
				graphics.DrawString(label.price.label + " " + label.price.value.ToString("0.00"), smallFont, brush, x - graphics.MeasureString(label.price.label + " " + label.price.value.ToString("0.00"), smallFont).Width, y);
			}
		}

		/// <summary>
		/// Splits the page into four rectangles and hands each to a render method. The mix name
		/// block is three bold rows at the top left, the toner list sits below it, and a one-row
		/// total strip lies at the bottom left. The full-height right half holds colour, origin,
		/// mix number, work orders, codes and layer. The main font is the smaller of a height fit
		/// over toner count plus 4 rows and a width fit of the product line plus the work order
		/// text.
		/// </summary>
		private static void MixLabelHandler(
			object sender,
			PrintPageEventArgs args,
			MixLabel label)
		{
			var printHeight = args.MarginBounds.Height - (2 * (int)args.PageSettings.HardMarginY);
			var printWidth = args.MarginBounds.Width - (2 * (int)args.PageSettings.HardMarginX);

			var brush = Brushes.Black;
			var graphics = args.Graphics;
			var nrOfLines = label.tonerPoured.Count + 4;
			// Both limits start at 10: the height limit stops at 8, the width limit has no
			// floor.
			int minFontSize = 8;
			int startFontSize = 10;
			var fontFamily = "Tahoma";
			var workOrderNumbers = CreateWorkOrderNumberString(label.WorkOrderNumbers);

			// For example, 20 toners give 24 rows; the bold font steps down from 10 to 9, 8 and so
			// on until 24 rows fit printHeight, and any result under 8 becomes 8.
			var suggestionFontSize = Math.Min(
				FindMaxFontSizeBasedOnHeight(graphics, fontFamily, minFontSize, startFontSize,
					FontStyle.Bold, printHeight, nrOfLines),
				FindMaxFontSizeBasedOnWidth(graphics, fontFamily, startFontSize, FontStyle.Bold, printWidth,
					label.productline + "  $" + workOrderNumbers));

			var regularBigFont = new Font(fontFamily, suggestionFontSize, FontStyle.Bold);
			var regularFont = new Font(fontFamily, suggestionFontSize);

			// The toner area takes the rest of printHeight below the name block, less one bold row
			// plus 2 for the total strip placed directly under it.
			var mixNameRectangle = new Rectangle(args.MarginBounds.Left, args.MarginBounds.Top, printWidth / 2, regularBigFont.Height * 3);
			var leftRemainderOfScreenRectangle = new Rectangle(args.MarginBounds.Left, mixNameRectangle.Bottom, printWidth / 2,
				printHeight - mixNameRectangle.Bottom - (regularBigFont.Height + 2));


			// The toner font fits only the toner rows into the toner area and steps down by 0.1
			// point rather than whole points, so it can end at a fractional size and has no lower
			// clamp.
			var tonersFontSize = Math.Min(
				FindMaxFontSizeBasedOnHeight(graphics, fontFamily, startFontSize, FontStyle.Bold,
				leftRemainderOfScreenRectangle.Height, label.tonerPoured.Count, .1f),
				FindMaxFontSizeBasedOnWidth(graphics, fontFamily, startFontSize, FontStyle.Bold, printWidth,
					label.productline + "  $" + workOrderNumbers));

			var tonersFont = new Font(fontFamily, tonersFontSize);

			var priceRectangle = new Rectangle(args.MarginBounds.Left, leftRemainderOfScreenRectangle.Bottom, printWidth / 2, regularBigFont.Height);
			// The right half starts at printWidth / 2 from the graphics origin and spans the full
			// printHeight.
			var rightRemainderOfScreenRectangle = new Rectangle(printWidth / 2, args.MarginBounds.Top, printWidth / 2, printHeight);

			MixLabelHandlerRenderMetaData(graphics, mixNameRectangle, label, regularBigFont, brush);
			MixLabelHandlerRenderToners(graphics, leftRemainderOfScreenRectangle, label, tonersFont, brush);
			MixLabelHandlerRenderTotalPrice(graphics, priceRectangle, label, regularBigFont, brush);
			MixLabelHandlerRenderRighthandMetaData(graphics, rightRemainderOfScreenRectangle, label, regularFont, regularBigFont, brush, workOrderNumbers);
		}

		/// <summary>
		/// Draws three rows in the name block: the mix date and the amount in the passed bold font,
		/// with the product line between them in a fixed 10-point regular font, nudged up by an
		/// eighth of its own height. Rows are spaced by the bold font's height, whatever font each
		/// row uses.
		/// </summary>
		private static void MixLabelHandlerRenderMetaData(Graphics graphic, Rectangle area, MixLabel label, Font font, Brush brush)
		{
			int row = 0;
			var secondRowFont = new Font(font.FontFamily, 10);
			graphic.DrawString(label.mixDate.ToString("MMM dd, yyyy"), font, brush,
				area.X, area.Y + font.Height * row++);
			graphic.DrawString(label.productline, secondRowFont, brush, area.X, area.Y + font.Height * row++ - (secondRowFont.Height / 8));
			graphic.DrawString(string.Format("{0:0.00} {1}", label.amount, label.unit), font, brush,
				area.X, area.Y + font.Height * row++);
		}

		/// <summary>
		/// One row per toner, spaced by the toner font's height. The weight is right-aligned to
		/// area.Right, and name plus description is truncated with an ellipsis to the width that
		/// remains. The row count is not checked against the area; the toner font chosen in
		/// MixLabelHandler is what sizes the rows to it.
		/// </summary>
		private static void MixLabelHandlerRenderToners(Graphics graphic, Rectangle area, MixLabel label, Font font, Brush brush)
		{
			int row = 0;
			foreach (var toner in label.tonerPoured)
			{
				var tonerName = toner.name + " " + toner.description;
				// For example, weight 12.3 with unit g gives 12.3g, padded with two leading spaces
				// to 7 characters.
				var tonerWeight = $"{toner.weight:0.0}{toner.unit}".PadLeft(7);
				var widthOfWeight = (int)graphic.MeasureString(tonerWeight, font).Width;
				int maxDescriptionWidth = area.Width - widthOfWeight;
				tonerName = Truncate(graphic, font, tonerName, maxDescriptionWidth);
				var yLocation = area.Top + (font.Height * row++);
				graphic.DrawString(tonerName, font, brush, area.Left, yLocation);
				graphic.DrawString(tonerWeight, font, brush, area.Right - graphic.MeasureString(tonerWeight, font).Width, yLocation);
			}
		}

		/// <summary>
		/// Drawn one unit above the strip's top, in the bold font: the total's name on the left and
		/// its weight right-aligned.
		/// </summary>
		private static void MixLabelHandlerRenderTotalPrice(Graphics graphic, Rectangle area, MixLabel label, Font font, Brush brush)
		{
			graphic.DrawString(label.totalPoured.name ?? "", font, brush, area.Left, area.Top - 1);
			graphic.DrawString(
				$"{label.totalPoured.weight:0.0}{label.totalPoured.unit}",
				font, brush,
				area.Right - graphic.MeasureString($"{label.totalPoured.weight:0.0}{label.totalPoured.unit}", font).Width,
				area.Top - 1);
		}
		/// <summary>
		/// Right-aligns a column in the right half. It holds the colour, origin text in a two-row
		/// box, mix and batch number, work order numbers, codes in a 6-point two-row box, the
		/// optional layer price, and the primer or layer line in 8 points. Positions below the mix
		/// line are built from row counts and font heights rather than a running y.
		/// </summary>
		private static void MixLabelHandlerRenderRighthandMetaData(Graphics graphic, Rectangle area, MixLabel label, Font regularFont, Font emphasisFont, Brush brush, string workOrderNumber)
		{
			int row = 0;
			var colorText = Truncate(graphic, emphasisFont, label.color, area.Width);

			var codesFont = new Font(regularFont.FontFamily, 6);
			// Codes are fitted to twice the area width because they are drawn in a two-row,
			// right-aligned box that can wrap onto a second line.
			var codesText = GetCodes(label.codes, codesFont, area.Width * 2, graphic);

			var descriptionFont = new Font(regularFont.FontFamily, 8);

			//Set the color
			graphic.DrawString(colorText.Truncate(20), emphasisFont, brush, area.Right - graphic.MeasureString(colorText.Truncate(20), emphasisFont).Width, area.Top);

			string origin;
			// An optimized formula replaces the origin name with the translated Optimized_Formula
			// text. In both branches the measurement name is appended after a colon only when it
			// has visible text; for example, origin A with measurement M gives A: M.
			if (label.IsOptimized)
			{
				var optimizedFormula = TranslationManager.Translate("Optimized_Formula");
				origin = string.IsNullOrWhiteSpace(label.measurementName) ? optimizedFormula : $"{optimizedFormula}: {label.measurementName}";
			}
			else
			{
				origin = string.IsNullOrWhiteSpace(label.measurementName) ? label.mixOriginName : $"{label.mixOriginName}: {label.measurementName}";
			}

			// A layout rectangle with far alignment lets long origin text wrap, right-aligned,
			// within two emphasis rows. ++row puts the origin on row 1, the following row++
			// reserves row 2 for its possible second line, and the mix line lands on row 3.
			graphic.DrawString(origin, emphasisFont, brush, new RectangleF() { X = (float)area.Left, Y = (float)(area.Top + (emphasisFont.Height * ++row)), Height = (float)(emphasisFont.Height * 2), Width = (float)area.Width }, new StringFormat() { Alignment = StringAlignment.Far, FormatFlags = StringFormatFlags.NoClip });
			row++;
			graphic.DrawString($"{label.mix} #{label.batchNumber}", emphasisFont, brush, area.Right - graphic.MeasureString($"{label.mix} #{label.batchNumber}", emphasisFont).Width, (area.Top + (emphasisFont.Height * ++row)));

			// Later lines are offset from row 3: the work orders sit one regular row below the mix
			// line, and the codes box two regular rows below it.
			graphic.DrawString(workOrderNumber ?? "", regularFont, brush, area.Right - graphic.MeasureString(workOrderNumber ?? "", regularFont).Width,
				(area.Top + (emphasisFont.Height * row) + regularFont.Height));
			graphic.DrawString(codesText, codesFont, brush, new RectangleF() { X = (float)area.Left, Y = (float)(area.Top + (emphasisFont.Height * row) + (regularFont.Height) * 2), Height = (float)(codesFont.Height * 2), Width = (float)area.Width }, new StringFormat() { Alignment = StringAlignment.Far, FormatFlags = StringFormatFlags.NoClip });
			if (label.showLayerPrice)
			{
				graphic.DrawString(
					$"{label.layerPrice.label} {label.layerPrice.value:0.00}",
					descriptionFont, brush, area.Right - graphic.MeasureString($"{label.layerPrice.label} {label.layerPrice.value:0.00}", descriptionFont).Width, (area.Top + (emphasisFont.Height * row) + regularFont.Height * 2 + codesFont.Height * 2));
			}

			if (label.isPrimer)
			{
				// The primer or layer slot is placed below the layer price slot, which stays
				// reserved whether or not showLayerPrice is set.
				graphic.DrawString(label.primer + " - ", descriptionFont, brush, area.Right - graphic.MeasureString(label.primer ?? "", regularFont).Width, (area.Top + (emphasisFont.Height * row) + regularFont.Height * 2 + codesFont.Height * 2 + descriptionFont.Height));
			}
			else
			{
				graphic.DrawString($"{label.layer} {label.layerNumber}", descriptionFont, brush, area.Right - graphic.MeasureString($"{label.layer} {label.layerNumber}", regularFont).Width, (area.Top + (emphasisFont.Height * row) + regularFont.Height * 2 + codesFont.Height * 2 + descriptionFont.Height));
			}

		}


		/// <summary>
		/// Lays out the distributor label with a fixed 12-point base font. The header row holds
		/// mixer, shop and date, followed by the colour and description centred in a larger font
		/// that shrinks to fit. Below that, a left block with codes, formula version date and
		/// product line sits beside a right-aligned block with batch, layer, total, price group and
		/// the running program's version. Unlike the other handlers, it does not fit the base font
		/// to the page height.
		/// </summary>
		private static void DistributorLabelHandler(object sender, PrintPageEventArgs args, DistributorLabel label)
		{
			var leftAllignVar = args.MarginBounds.Left;
			var topAllignVar = args.MarginBounds.Top;
			var printWidth = args.MarginBounds.Width - (2 * (int)args.PageSettings.HardMarginX);

			var brush = Brushes.Black;

			// args.Graphics belongs to the print controller, which still ends the page with it.
			var graphics = args.Graphics;
			{
				int fontSize = 12;
				var fontFamily = "Tahoma";
				var regularBigFont = new Font(fontFamily, fontSize, FontStyle.Bold);
				var smallFont = new Font(fontFamily, fontSize);
				var versionNumberFont = new Font(fontFamily, fontSize - 3);
				var colorNameFont = new Font(fontFamily, fontSize + 10, FontStyle.Bold);

				var codes = GetCodes(label.colorCodes.codes, smallFont, printWidth, graphics);
				// Starts at 22 points bold and steps down one point until the colour line fits
				// printWidth, with no floor.
				while (graphics.MeasureString(label.color + " (" + label.colorDescription.description + ")", colorNameFont).Width > printWidth)
				{
					colorNameFont = new Font(fontFamily, colorNameFont.Size - 1, FontStyle.Bold);
				}

				//Header
				graphics.DrawString(label.mixedBy.name + ": " + label.mixedBy.shopName + ", " +
									label.mixedBy.mixedAt.ToString("MMM dd, yyyy"), regularBigFont, brush, leftAllignVar,
					topAllignVar);

				topAllignVar += regularBigFont.Height;
				topAllignVar += regularBigFont.Height;
				//Color name with description
				graphics.DrawString(label.color + " (" + label.colorDescription.description + ")", colorNameFont,
					brush,
					printWidth / 2 - graphics.MeasureString(label.color + " (" + label.colorDescription.description + ")", colorNameFont).Width / 2,
					(float)
					topAllignVar);
				// The colour line is centred on printWidth / 2, and y then moves two bold rows,
				// since the colour font can be taller than one bold row.
				topAllignVar += 2 * regularBigFont.Height;

				//Color information
				var msgTopY = topAllignVar;
				// msgTopY holds the top of the information block so the right-hand block can
				// restart at the same height.
				graphics.DrawString(codes, smallFont, brush, leftAllignVar, topAllignVar);
				topAllignVar += regularBigFont.Height;

				// DateTime.MinValue counts as no formula version date: the row is left blank but
				// still advanced, keeping the product line on the third row.
				if (label.formulaVersion.formulaVersionDate > DateTime.MinValue)
				{
					graphics.DrawString(label.formulaVersion.formulaVersionDate.ToString("MMM dd, yyyy"), smallFont, brush, leftAllignVar,
						topAllignVar);
				}
				topAllignVar += regularBigFont.Height;
				graphics.DrawString(label.productline.productLine, smallFont, brush, leftAllignVar, topAllignVar);

				// Right-hand texts end at printWidth and move down by the regular font's height,
				// while the left block used the bold height.
				var widthSetter = printWidth;
				topAllignVar = msgTopY;

				//Batchnumber
				graphics.DrawString(label.batchNumber.name + ": #" + label.batchNumber.number, smallFont, brush,
					widthSetter - graphics.MeasureString(label.batchNumber.name + ": #" + label.batchNumber.number, smallFont).Width, (float)topAllignVar);
				topAllignVar += smallFont.Height;

				//Layer
				var layerString = !string.IsNullOrEmpty(label.primer) ? label.primer : label.layerNumber.ToString();
				// When primer is not null or empty, it replaces the layer number after the layer
				// name.
				graphics.DrawString(label.layer + ": " + layerString, smallFont, brush,
					widthSetter - graphics.MeasureString(label.layer + ": " + layerString, smallFont).Width, (float)topAllignVar);
				topAllignVar += smallFont.Height;

				//Total
				graphics.DrawString(
					$"{label.totalPouredLiters.name}: {label.totalPouredLiters.weight:0.00} {label.totalPouredLiters.unit}", smallFont, brush,
					widthSetter - graphics.MeasureString($"{label.totalPouredLiters.name}: {label.totalPouredLiters.weight:0.00} {label.totalPouredLiters.unit}", smallFont).Width,
					(float)topAllignVar);
				topAllignVar += smallFont.Height;

				//Price group
				if (!string.IsNullOrWhiteSpace(label.priceGroup.group))
				{
					graphics.DrawString(label.priceGroup.name + ": " + label.priceGroup.group, smallFont, brush,
						widthSetter - graphics.MeasureString(label.priceGroup.name + ": " + label.priceGroup.group, smallFont).Width, (float)topAllignVar);
				}

				// The price group row is reserved even when the group is blank, and one more empty
				// row precedes the version line, which shows the entry assembly's version rather
				// than label data.
				topAllignVar += smallFont.Height;
				topAllignVar += smallFont.Height;

				//IM version
				graphics.DrawString($"{label.imVersion.name}: {System.Reflection.Assembly.GetEntryAssembly().GetName().Version}", versionNumberFont, brush, widthSetter - graphics.MeasureString($"{label.imVersion.name}: {System.Reflection.Assembly.GetEntryAssembly().GetName().Version}", versionNumberFont).Width, (float)topAllignVar);
			}
		}

		/// <summary>
		/// Draws a commercial product mix. The left column has the description, the optional price,
		/// a blank row, one row per component and the total, with weights right-aligned to
		/// printWidth. The right column restarts at the top with mix and number, work orders and
		/// amount. The font is the smallest of the width fits (description plus mix line, work
		/// orders and, when shown, the price) and the height fit for components plus 4 rows.
		/// </summary>
		private static void CommercialProductMixLabelHandler(
			object sender,
			PrintPageEventArgs args,
			CommercialProductMixLabel label)
		{
			var leftAllignVar = args.MarginBounds.Left;
			var topAllignVar = args.MarginBounds.Top;
			var printHeight = args.MarginBounds.Height - (2 * (int)args.PageSettings.HardMarginY);
			var printWidth = args.MarginBounds.Width - (2 * (int)args.PageSettings.HardMarginX);
			var brush = Brushes.Black;
			var graphics = args.Graphics;
			//Maximize text size based on amount of toners in label
			var nrOfLines = label.componentPoured.Count + 4;
			int fontSize = 12; //default fontsize if tweaking is neccessary as its the bestdesired size
			var fontFamily = "Tahoma";
			var workOrderNumbers = CreateWorkOrderNumberString(label.WorkOrderNumbers);

			// The description and mix number are measured as one string because both sit on the
			// first row, one left-aligned and one right-aligned.
			var fs = Math.Min(FindMaxFontSizeBasedOnWidth(graphics, fontFamily, fontSize, FontStyle.Bold, printWidth,
					label.description + "  " + label.mix + " #" + label.mixNumber),
					FindMaxFontSizeBasedOnWidth(graphics, fontFamily, fontSize, FontStyle.Regular, printWidth,
					workOrderNumbers ?? ""));
			if (label.showPrice)
			{
				fs = Math.Min(fs,
					FindMaxFontSizeBasedOnWidth(graphics, fontFamily, fontSize, FontStyle.Regular, printWidth, label.price.label + " " + label.price.value.ToString("0.00")));
			}

			fontSize = Math.Min(
				FindMaxFontSizeBasedOnHeight(graphics, fontFamily, fontSize, FontStyle.Bold, printHeight, nrOfLines), fs);
			var regularBigFont = new Font(fontFamily, fontSize, FontStyle.Bold);
			var smallFont = new Font(fontFamily, fontSize);

			graphics.DrawString(label.description, regularBigFont, brush, leftAllignVar, topAllignVar);
			topAllignVar += regularBigFont.Height;
			if (label.showPrice)
			{
				graphics.DrawString(label.price.label + " " + label.price.value.ToString("0.00"), smallFont, brush, leftAllignVar, topAllignVar);
			}
			// Components start on the fourth row whether or not the price was drawn on the second,
			// leaving the third row blank.
			topAllignVar += regularBigFont.Height * 2;
			foreach (var tonerPoured in label.componentPoured)
			{
				graphics.DrawString(tonerPoured.name ?? "", smallFont, brush, leftAllignVar, topAllignVar);
				// Weights share the right edge with the right column, which only uses the first
				// three rows, so they never fall on the same row.
				graphics.DrawString($"{tonerPoured.weight:0.0}{tonerPoured.unit}", smallFont, brush, printWidth - graphics.MeasureString($"{tonerPoured.weight:0.0}{tonerPoured.unit}", smallFont).Width, topAllignVar);
				topAllignVar += regularBigFont.Height;
			}

			graphics.DrawString(label.totalPoured.name ?? "", regularBigFont, brush, leftAllignVar, topAllignVar);
			graphics.DrawString($"{label.totalPoured.weight:0.0}{label.totalPoured.unit}", regularBigFont, brush, printWidth - graphics.MeasureString($"{label.totalPoured.weight:0.0}{label.totalPoured.unit}", regularBigFont).Width, topAllignVar);

			topAllignVar = args.MarginBounds.Top;
			leftAllignVar = printWidth;
			graphics.DrawString(label.mix + " #" + label.mixNumber, smallFont, brush, leftAllignVar - graphics.MeasureString(label.mix + " #" + label.mixNumber, smallFont).Width, topAllignVar);
			topAllignVar += regularBigFont.Height;
			graphics.DrawString(workOrderNumbers ?? "", smallFont, brush, leftAllignVar - graphics.MeasureString(workOrderNumbers ?? "", smallFont).Width, topAllignVar);
			topAllignVar += regularBigFont.Height;
			graphics.DrawString($"{label.amount:0.00} {label.unit}", regularBigFont, brush, leftAllignVar - graphics.MeasureString($"{label.amount:0.00} {label.unit}", regularBigFont).Width, topAllignVar);

		}

		/// <summary>
		/// Centres four rows: the first word of the colour, the remaining words, the work order
		/// numbers, and the mix with its batch number, the last two in regular weight. The colour
		/// is split on single spaces; for example, Deep Ocean Blue gives Deep and Ocean Blue.
		/// </summary>
		private static void MixLiteLabelHandler(object sender, PrintPageEventArgs args, MixLiteLabel label)
		{
			var topAlignVar = args.MarginBounds.Top;
			var printHeight = args.MarginBounds.Height - (2 * (int)args.PageSettings.HardMarginY);
			var printWidth = args.MarginBounds.Width - (2 * (int)args.PageSettings.HardMarginX);
			var center = printWidth / 2;
			var brush = Brushes.Black;
			var graphics = args.Graphics;
			//We always want 4 lines on a label
			var lineCount = 4;
			// Find the number of lines
			var colorNameArray = label.color.Split(' ');
			//Transform color into a readable format, no <null>
			var colorName1 = colorNameArray.Length > 0 ? colorNameArray[0] : label.color;
			// With a one-word colour, the second row is empty and its width fit is measured on an
			// empty string.
			var colorName2 = colorNameArray.Length > 1 ? string.Join(" ", colorNameArray.Skip(1)) : "";

			// The start size is a quarter of printHeight in page units, used as points; for
			// example, printHeight 200 starts at 50. Math.Abs keeps it from going negative when
			// the hard margins exceed the margin bounds.
			var fontSize = Math.Abs(printHeight) / lineCount;
			var fontFamily = "Tahoma";
			var workOrderNumbers = CreateWorkOrderNumberString(label.WorkOrderNumbers);

			// The final size is the smallest of the four-row height fit and the width fits for
			// both colour rows, the mix line and the work orders.
			fontSize = Math.Min(
				FindMaxFontSizeBasedOnHeight(graphics, fontFamily, fontSize, FontStyle.Bold, printHeight, lineCount),
				Math.Min(FindMaxFontSizeBasedOnWidth(graphics, "Tahoma", fontSize, FontStyle.Bold, printWidth, colorName1),
					Math.Min(FindMaxFontSizeBasedOnWidth(graphics, "Tahoma", fontSize, FontStyle.Bold, printWidth, colorName2),
						Math.Min(FindMaxFontSizeBasedOnWidth(graphics, "Tahoma", fontSize, FontStyle.Bold, printWidth, label.mix + " " + label.batchNumber), FindMaxFontSizeBasedOnWidth(graphics, "Tahoma", fontSize, FontStyle.Bold, printWidth, workOrderNumbers ?? "")))));
			var regularBigFont = new Font(fontFamily, fontSize, FontStyle.Bold);
			var regularFont = new Font(fontFamily, fontSize);


			// Writes are finally here
			//For each, remove width of Font to keep in center of label

			graphics.DrawString(colorName1, regularBigFont, brush,
				center - graphics.MeasureString(colorName1, regularBigFont).Width / 2, topAlignVar);
			// Every row advances by the bold font's height, including the two regular-weight rows.
			topAlignVar += regularBigFont.Height;
			graphics.DrawString(colorName2, regularBigFont, brush,
				center - graphics.MeasureString(colorName2, regularBigFont).Width / 2, topAlignVar);
			topAlignVar += regularBigFont.Height;
			graphics.DrawString(workOrderNumbers ?? "", regularFont, brush,
				center - graphics.MeasureString(workOrderNumbers ?? "", regularFont).Width / 2, topAlignVar);
			topAlignVar += regularBigFont.Height;
			graphics.DrawString($"{label.mix} #{label.batchNumber}", regularFont, brush,
				center - graphics.MeasureString($"{label.mix} #{label.batchNumber}", regularFont).Width / 2, topAlignVar);
		}

		/// <summary>
		/// Lowers the integer size one point at a time from fontSize until controlString fits
		/// maxWidth, and returns fontSize itself when it already fits, so text never grows. For
		/// example, a start of 12 with text that fits only at 9 measures 12, 11, 10 and 9, then
		/// returns 9.
		/// </summary>
		private static int FindMaxFontSizeBasedOnWidth(Graphics g, string fontFamily, int fontSize, FontStyle fontStyle, float maxWidth, string controlString)
		{
			int fontsize = fontSize;
			var f = new Font(fontFamily, fontsize, fontStyle);
			while (g.MeasureString(
				controlString,
				f).Width > maxWidth)
			{
				fontsize--;
				f = new Font(fontFamily, fontsize, fontStyle);
			}

			return fontsize;
		}

		/// <summary>
		/// Whole-point variant: steps by 1.0 and floors the float result, which is already whole.
		/// </summary>
		private static int FindMaxFontSizeBasedOnHeight(Graphics g, string fontFamily, int fontSize, FontStyle fontStyle, float maxHeight, int nrOfRows)
		{
			return (int)Math.Floor(FindMaxFontSizeBasedOnHeight(g, fontFamily, fontSize, fontStyle, maxHeight, nrOfRows, 1.0f));
		}

		/// <summary>
		/// Steps down by decrementer until the font's Height times nrOfRows is at most maxHeight;
		/// for example, maxHeight 200 and 10 rows need a Height of 20 or less. With nrOfRows 0 and
		/// a non-negative maxHeight, the start size is returned unchanged.
		/// </summary>
		private static float FindMaxFontSizeBasedOnHeight(Graphics g, string fontFamily, int fontSize, FontStyle fontStyle, float maxHeight, int nrOfRows, float decrementer)
		{
			float fontsize = fontSize;
			var f = new Font(fontFamily, fontsize, fontStyle);
			while (f.Height * nrOfRows > maxHeight)
			{
				fontsize -= decrementer;
				f = new Font(fontFamily, fontsize, fontStyle);
			}

			return fontsize;
		}

		/// <summary>
		/// Clamps the height-based result to minFontSize from below, so the text may then overflow
		/// the height.
		/// </summary>
		private static int FindMaxFontSizeBasedOnHeight(Graphics g, string fontFamily, int minFontSize, int maxFontSize, FontStyle fontStyle, float maxHeight, int nrOfRows)
		{
			// The search starts at maxFontSize, so when minFontSize is not above it the result
			// lies between the two.
			var result = FindMaxFontSizeBasedOnHeight(g, fontFamily, maxFontSize, fontStyle, maxHeight, nrOfRows);
			return result < minFontSize ? minFontSize : result;
		}

		/// <summary>
		/// Shows only the first work order number, cut to 22 characters plus ... when longer than
		/// 25, and appends , ... when more follow. An empty array gives an empty string, and a
		/// 25-character number is kept whole.
		/// </summary>
		private static string CreateWorkOrderNumberString(string[] workOrderNumbers)
		{
			var s = "";
			if (workOrderNumbers.Length > 0)
			{
				s = workOrderNumbers[0];
				if (s.Length > 25)
				{
					s = s.Substring(0, 22);
					s += "...";
				}
				if (workOrderNumbers.Length > 1)
				{
					s += ", ...";
				}

			}

			return s;
		}

		/// <summary>
		/// Joins codes with separators while their measured widths fit within width. Once a code
		/// would overflow, entries are dropped from the end until ... fits, ... is appended, and
		/// the rest is skipped. An empty array returns null, which callers treat as no codes. For
		/// example, with width 100, codes 30 wide, separator 10 and ellipsis 15, the first two
		/// reach 80, the third does not fit, and the result is A, B, ...
		/// </summary>
		private static string GetCodes(string[] labelCodes, Font font, int width, Graphics g)
		{
			if (labelCodes.Length == 0)
			{
				return null;
			}

			var separator = ", ";
			var append = "...";
			var widthOfSeparator = g.MeasureString(separator, font).Width;
			var widthofAppend = g.MeasureString(append, font).Width;
			float currentWidth = 0;
			var codes = new System.Collections.Generic.List<string>();
			for (var i = 0; i < labelCodes.Length; i++)
			{
				var currentWidthFromString = g.MeasureString(labelCodes[i], font).Width;
				// The last code carries no separator, so it is tested against the width without
				// one.
				if (i == labelCodes.Length - 1)
				{
					if (currentWidthFromString + currentWidth <= width)
					{
						codes.Add(labelCodes[i]);
						currentWidth += currentWidthFromString;
						continue;
					}

					// Entries are removed from the end only while the ellipsis still overflows; at
					// a running width of 80 with ellipsis 15 and width 100, nothing is removed.
					while (currentWidth + widthofAppend > width)
					{
						currentWidth -= g.MeasureString(codes[codes.Count - 1], font).Width;
						codes.RemoveAt(codes.Count - 1);
					}

					codes.Add(append);
				}
				else
				{
					if (currentWidthFromString + currentWidth + widthOfSeparator <= width)
					{
						codes.Add(labelCodes[i] + separator);
						currentWidth += currentWidthFromString + widthOfSeparator;
						continue;
					}

					while (currentWidth + widthofAppend > width)
					{
						currentWidth -= g.MeasureString(codes[codes.Count - 1], font).Width;
						codes.RemoveAt(codes.Count - 1);
					}

					codes.Add(append);
					// break ends the scan, so no later code is added after the ellipsis, even a
					// shorter one.
					break;
				}
			}

			// Entries already carry their separators, so they are joined with nothing between
			// them.
			return string.Join("", codes);
		}


		/// <summary>
		/// Returns str unchanged when it fits maxWidth. Otherwise it drops one character at a time
		/// from the end until the rest fits; with ellipsis, the width of ... is reserved first and
		/// the ellipsis is appended after the cut. For example, maxWidth 100 and ... 12 wide cut
		/// the text to at most 88 wide before adding it.
		/// </summary>
		private static string Truncate(Graphics g, Font font, string str, int maxWidth, bool ellipsis = true)
		{
			var strSize = g.MeasureString(str, font);

			if (strSize.Width <= maxWidth)
			{
				return str;
			}

			if (ellipsis)
			{
				var maxSize = maxWidth;
				strSize = g.MeasureString("...", font);
				maxWidth = maxSize - (int)strSize.Width;
			}

			do
			{
				str = str.Substring(0, str.Length - 1);
				strSize = g.MeasureString(str, font);
			} while (strSize.Width > maxWidth);

			if (ellipsis)
			{
				// Trim removes spaces left at the cut, so the ellipsis follows the last visible
				// character; it also removes leading whitespace.
				str = str.Trim() + "...";
			}

			return str;
		}

		#endregion

		#region Enums
		/// <summary>
		/// Explicit numbers keep each member's value stable if members are reordered, and Print's
		/// switch has a case for all seven.
		/// </summary>
		public enum LabelType
		{
			Formula = 0,
			Mix = 1,
			Distributor = 2,
			MixLite = 3,
			UfiCode = 4,
			CommercialProductFormula = 5,
			CommercialProductMix = 6
		}
		#endregion
	}
}
