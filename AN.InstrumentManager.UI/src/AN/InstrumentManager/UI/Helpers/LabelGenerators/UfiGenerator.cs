/*
 * Draws a UFI label on one printed page. The constructor fixes the drawing area from the page
 * margins. Render then picks a font size that fits every line and writes the lines top to bottom
 * at a fixed step. Four heading lines, one line per UFI rule and a closing version line are drawn,
 * so the line count is five plus the number of rules.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using AN.InstrumentManager.UI.PrintModels;

namespace AN.InstrumentManager.UI.Helpers.LabelGenerators
{
    /// <summary>
    /// Draws the UFI label of a mix: the UFI code, mix, layer and amount on the left, the UFI of
    /// each mixture part with its weight share below, and the program version at the bottom.
    /// </summary>
    internal class UfiGenerator
    {
        private readonly UfiLabel _label;
        private readonly Rectangle _area;
        private readonly string _fontFamily;
        private readonly int _fontSize;

        public UfiGenerator(object sender, PrintPageEventArgs args, UfiLabel label, string fontFamily, int fontSize)
        {
            _label = label;
            _fontFamily = fontFamily;
            _fontSize = fontSize;
            // The area starts at the margin's top-left corner and loses twice the hard margin from
            // its width and height. A 500 by 300 margin box with hard margins 10 and 5 gives a 480
            // by 290 area.
            _area = new Rectangle(
                args.MarginBounds.Left,
                args.MarginBounds.Top,
                args.MarginBounds.Width - (2 * (int)args.PageSettings.HardMarginX),
                args.MarginBounds.Height - (2 * (int)args.PageSettings.HardMarginY));
        }

        public void Render(Graphics graphics)
        {
            var brush = Brushes.Black;
            var lines = 5 + Count(_label.UfiRules);
            var fontSize = (float)_fontSize;

            // The font shrinks until all lines fit the printable height.
            while (fontSize > 4 && new Font(_fontFamily, fontSize).GetHeight(graphics) * lines > _area.Height)
            {
                // Sizes drop one point at a time and stop at 4 even if the lines still overflow.
                // With 7 lines and a 100-unit area, a size giving 16 per line (112 in total) is
                // dropped, and one giving 14 (98) is kept.
                fontSize--;
            }

            var boldFont = new Font(_fontFamily, fontSize, FontStyle.Bold);
            var font = new Font(_fontFamily, fontSize);
            // The bold font's height sets the step for every line, including the lines drawn in
            // the regular font.
            var lineHeight = boldFont.GetHeight(graphics);
            float y = _area.Top;

            graphics.DrawString($"UFI: {_label.Ufi}", boldFont, brush, _area.Left, y);
            y += lineHeight;
            graphics.DrawString($"{_label.Mix.Label}: {_label.Mix.Value}", font, brush, _area.Left, y);
            y += lineHeight;
            graphics.DrawString($"{_label.Layer.Label}: {_label.LayerName ?? _label.Layer.Value}", font, brush, _area.Left, y);
            y += lineHeight;
            graphics.DrawString($"{_label.TotalAmount.Label}: {_label.TotalAmount.Amount:0.00}", font, brush, _area.Left, y);
            y += lineHeight;

            if (_label.UfiRules != null)
            {
                foreach (var rule in _label.UfiRules)
                {
                    var weight = $"{rule.WeightPercentage:0.0}%";
                    graphics.DrawString($"UFI: {rule.UfiCode}", font, brush, _area.Left, y);
                    // The weight is right-aligned on the same line as its code by starting it its
                    // measured width left of the area's right edge.
                    graphics.DrawString(weight, font, brush, _area.Right - graphics.MeasureString(weight, font).Width, y);
                    y += lineHeight;
                }
            }

            var version = $"{_label.ImVersion?.name}: {Assembly.GetEntryAssembly()?.GetName().Version}";
            graphics.DrawString(version, font, brush, _area.Right - graphics.MeasureString(version, font).Width, y);
        }

        /// <summary>
        /// A null sequence counts as zero, so Render's line total stays at five.
        /// </summary>
        private static int Count(System.Collections.Generic.IEnumerable<PrintModels.DataStructs.UfiRule> rules)
        {
            var count = 0;
            if (rules != null)
            {
                foreach (var _ in rules)
                {
                    count++;
                }
            }

            return count;
        }
    }
}
