/*
 * Defines the color themes and a button that picks one from a dropdown, applies it to a form and
 * stores its index. SelectStyle clamps the index, sets the form background and frame, recolors the
 * control tree, updates the menu, notifies the callback and saves the index to style.txt. Restore
 * loads the saved index. The form's HandleCreated event reapplies the current theme, so the frame
 * colors set through WindowAppearance take effect once the window exists.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SolreNia;

namespace TaldeNix {
    internal sealed class Theme {
        public readonly string Name; public readonly Color Accent, Background, Surface, Text, Border;
        private Theme(string name, string accent, string background, string surface, string text, string border) {
            Name = name; Accent = ColorTranslator.FromHtml(accent); Background = ColorTranslator.FromHtml(background);
            Surface = ColorTranslator.FromHtml(surface); Text = ColorTranslator.FromHtml(text);
            Border = ColorTranslator.FromHtml(border);
        }
        /// <summary>
        /// The caption color is picked by theme name, and a name not listed here, such as 깔끔한, gets
        /// white.
        /// </summary>
        public Color Caption { get { return Name == "테크" ? ColorTranslator.FromHtml("#143D79") : Name == "귀여운" ? Accent : Name == "오피스" ? ColorTranslator.FromHtml("#E5E7EB") : Name == "베이직" ? ColorTranslator.FromHtml("#F3EEDF") : Color.White; } }
        public Color CaptionText { get { return Name == "테크" || Name == "귀여운" ? Color.White : Text; } }
        public override string ToString() { return Name; }
        /// <summary>
        /// The position in this array is what style.txt stores, so reordering it changes which
        /// theme a saved file restores.
        /// </summary>
        public static readonly Theme[] All = new[] {
            new Theme("오피스", "#66717F", "#F0F1F3", "#FFFFFF", "#303842", "#CDD5DF"),
            new Theme("귀여운", "#BF477D", "#FFF2F7", "#FFFBFD", "#66364D", "#EBC4D6"),
            new Theme("테크", "#164EA1", "#E8EFFA", "#F8FBFF", "#123365", "#BCCFE9"),
            new Theme("베이직", "#827454", "#FAF7EF", "#FFFFFF", "#494438", "#D7DADD"),
            new Theme("깔끔한", "#416BA4", "#FFFFFF", "#FFFFFF", "#273342", "#DDE1E6")
        };
    }
    internal sealed class StylePicker : Button {
        private readonly Form owner; private readonly string path; private readonly bool testing; private readonly Action<Theme> changed; private readonly ContextMenuStrip menu = new ContextMenuStrip();
        public int SelectedIndex { get; private set; }
        public StylePicker(Form owner, string app, bool testing, Action<Theme> changed) {
            this.owner = owner; this.testing = testing; this.changed = changed;
            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), app, "style.txt");
            Width = 158; Height = 36; FlatStyle = FlatStyle.Flat; AccessibleName = "스타일 선택"; Margin = new Padding(8, 0, 0, 0);
            for (var i = 0; i < Theme.All.Length; i++) { var n = i; menu.Items.Add(Theme.All[i].Name, null, (_, __) => SelectStyle(n)); }
            // The opacity submenu shares this dropdown and loads its own saved percentage.
            menu.Items.Add(WindowAppearance.OpacityMenu(owner, app, testing));
            owner.HandleCreated += (_, __) => SelectStyle(SelectedIndex);
            Click += (_, __) => menu.Show(this, new Point(0, Height));
        }
        public void Restore() {
            var saved = 0;
            // A missing file, testing mode or non-numeric content leaves 0, which selects the
            // first theme.
            try { if (!testing && File.Exists(path)) int.TryParse(File.ReadAllText(path), out saved); } catch { }
            SelectStyle(saved);
        }
        public void SelectStyle(int n) {
            // Out-of-range indexes are clamped rather than rejected, e.g. 7 becomes 4 and -2
            // becomes 0.
            SelectedIndex = Math.Max(0, Math.Min(Theme.All.Length - 1, n));
            var t = Theme.All[SelectedIndex]; owner.BackColor = t.Background; WindowAppearance.Frame(owner, t.Border, t.Caption, t.CaptionText); ApplyColors(owner, t);
            Text = "스타일 · " + t.Name + " ▾"; menu.BackColor = t.Surface; menu.ForeColor = t.Text;
            // Only theme items can match here; the opacity item's text never equals a theme name.
            foreach (ToolStripMenuItem item in menu.Items) item.Checked = item.Text == t.Name;
            // The callback runs after the generic recoloring, so it can override the colors of
            // individual controls.
            if (changed != null) changed(t);
            if (!testing) { try { Directory.CreateDirectory(Path.GetDirectoryName(path)); File.WriteAllText(path, SelectedIndex.ToString()); } catch { } }
            owner.Invalidate(true);
        }
        private static void ApplyColors(Control parent, Theme t) {
            foreach (Control child in parent.Controls) {
                // Controls tagged brinozo.chrome keep their colors, and so does everything inside
                // them, because the recursion is skipped as well.
                if (Equals(child.Tag, "brinozo.chrome")) continue;
                child.BackColor = child is TextBox || child is ListBox || child is ListView || child is ComboBox || child is NumericUpDown || child is PictureBox || child is Button || child is PromoPanel ? t.Surface : t.Background;
                // Bold labels take the accent color; all other controls use the text color.
                child.ForeColor = child is Label && child.Font.Bold ? t.Accent : t.Text;
                var button = child as Button; if (button != null) button.FlatAppearance.BorderColor = t.Border;
                ApplyColors(child, t);
            }
        }
        protected override void Dispose(bool disposing) { if (disposing) menu.Dispose(); base.Dispose(disposing); }
    }
}
