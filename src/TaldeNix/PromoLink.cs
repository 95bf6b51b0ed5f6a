/*
 * Draws a focusable promo link from separately styled text runs that are fitted to the control's
 * width, with a shine sweep and a fade driven by the externally set Phase. Hover, focus and key
 * events only update state or repaint. A click, from the mouse or from Return/Space, opens
 * Destination through the shell. Each paint rebuilds the fonts, measures every run, then draws the
 * glyph paths at the measured offsets.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TaldeNix {
    internal sealed class PromoLink : Control {
        private readonly string product;
        public readonly string Destination;
        public float ShimmerWidth;
        public float ShimmerOffset;
        private bool hover;
        /// <summary>
        /// Phase 0–1049 runs the shine sweep and 1050–1499 runs a fade. Any other value, including
        /// the default -1, draws still text.
        /// </summary>
        public int Phase = -1;
        public PromoLink(string category, string destination) {
            product = category;
            Destination = destination;
            Text = (category == "TV" ? "📺 " : "🖥\uFE0F ") + category + " 살땐 belmetor";
            AccessibleName = Text;
            AccessibleRole = AccessibleRole.Link;
            TabStop = true;
            Cursor = Cursors.Hand;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }
        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnGotFocus(EventArgs e) { Invalidate(); base.OnGotFocus(e); }
        protected override void OnLostFocus(EventArgs e) { Invalidate(); base.OnLostFocus(e); }
        protected override void OnKeyDown(KeyEventArgs e) {
            // Return and Space act as a click, so the link can be followed from the keyboard.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space) { OnClick(EventArgs.Empty); e.Handled = true; e.SuppressKeyPress = true; }
            base.OnKeyDown(e);
        }
        protected override void OnClick(EventArgs e) {
            base.OnClick(e);
            try { Process.Start(new ProcessStartInfo(Destination) { UseShellExecute = true }); }
            catch (Exception) { MessageBox.Show(FindForm(), "브라우저에서 링크를 열지 못했습니다.\n" + Destination, "belmetor"); }
        }
        protected override void OnPaint(PaintEventArgs e) {
            // The background comes from the parent, so the control blends with whatever theme the
            // parent has.
            e.Graphics.Clear(Parent == null ? Color.White : Parent.BackColor);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (var korean = new FontFamily("맑은 고딕"))
            using (var emoji = new FontFamily("Segoe UI Emoji"))
            using (var format = (StringFormat)StringFormat.GenericTypographic.Clone()) {
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                var parts = new[] { product == "TV" ? "📺" : "🖥", product, " 살땐 ", "belmetor" };
                // The base size is 13px scaled by DPI and capped at Height - 8, e.g. 16.25px at
                // 120 DPI unless Height is below 24.25.
                var size = Math.Min(13f * e.Graphics.DpiY / 96f, Height - 8);
                var widths = new float[parts.Length]; float total = 0;
                // Pass 0 measures at the base size and shrinks it proportionally if the runs
                // exceed Width - 12, e.g. Width 200 and a total of 238 gives size × 188/238. Pass
                // 1 re-measures, so the widths match the font that is drawn.
                for (var pass = 0; pass < 2; pass++) {
                    total = 0;
                    for (var i = 0; i < parts.Length; i++) {
                        var family = i == 0 ? emoji : korean;
                        using (var font = new Font(family, size, i == 1 || i == 3 ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel)) {
                            // The emoji run is not measured; it is given a fixed 1.5 × size.
                            widths[i] = i == 0 ? size * 1.5f : e.Graphics.MeasureString(parts[i], font, PointF.Empty, format).Width;
                            total += widths[i];
                        }
                    }
                    if (pass == 0 && total > Width - 12) size *= (Width - 12) / total;
                }
                float x = (Width - total) / 2, y = (Height - size * 1.45f) / 2;
                // Between 1050 and 1499 the fill alpha dips along a half sine, reaching 214 at
                // Phase 1275 and returning to 255.
                var phase = Phase >= 1050 && Phase < 1500 ? Math.Sin(Math.PI * (Phase - 1050) / 450.0) : 0.0;
                var alpha = (int)(255 * (1.0 - .16 * phase));
                using (var mask = new GraphicsPath()) {
                    for (var i = 0; i < parts.Length; i++) {
                        using (var path = new GraphicsPath())
                        using (var fill = new SolidBrush(Color.FromArgb(alpha, i == 3 ? Color.FromArgb(53, 104, 192) : Color.FromArgb(104, 113, 127)))) {
                            // The style must match the FontStyle used in measuring, or the parts
                            // would overlap or gap.
                            path.AddString(parts[i], i == 0 ? emoji : korean, (int)(i == 1 || i == 3 ? FontStyle.Bold : FontStyle.Regular), size, new PointF(x, y), format);
                            // The glyph outlines are also collected into mask, so the shine is
                            // clipped to the letters.
                            e.Graphics.FillPath(fill, path); mask.AddPath(path, false);
                        }
                        x += widths[i];
                    }
                    if (Phase >= 0 && Phase < 1050) {
                        // The band centre moves from -60 to span + 60 as Phase goes from 0 to
                        // 1050, so it starts and ends off the text. Span is ShimmerWidth if set,
                        // otherwise Width, and ShimmerOffset shifts the sweep. For example, Width
                        // 200 at Phase 525 gives 100.
                        var sx = -60 + ((ShimmerWidth > 0 ? ShimmerWidth : Width) + 120) * Phase / 1050 - ShimmerOffset;
                        var save = e.Graphics.Save(); e.Graphics.SetClip(mask);
                        using (var band = new GraphicsPath()) using (var glow = new LinearGradientBrush(new PointF(sx - 28, 0), new PointF(sx + 28, 0), Color.Transparent, Color.White)) {
                            using (var skew = new Matrix(1, 0, -.55f, 1, 0, 0)) glow.Transform = skew;
                            glow.InterpolationColors = new ColorBlend { Colors = new[] { Color.FromArgb(0, 255, 255, 255), Color.FromArgb(105, 255, 255, 255), Color.FromArgb(0, 255, 255, 255) }, Positions = new[] { 0, .5f, 1 } };
                            band.AddPolygon(new[] { new PointF(sx - 28, 0), new PointF(sx + 28, 0), new PointF(sx + 28 - Height * .55f, Height), new PointF(sx - 28 - Height * .55f, Height) });
                            e.Graphics.FillPath(glow, band);
                        }
                        // Restoring removes the clip, so the underline below is not cut to the
                        // glyphs.
                        e.Graphics.Restore(save);
                    }
                }
                // Hover or focus adds an underline that spans the measured text.
                if (hover || Focused) using (var pen = new Pen(Color.FromArgb(90, 37, 99, 235))) e.Graphics.DrawLine(pen, (Width - total) / 2, Height - 3, (Width + total) / 2, Height - 3);
            }
        }
    }
}
