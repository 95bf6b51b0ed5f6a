/*
 * Applies window frame colors and builds a saved window-opacity submenu for a form. Frame hands
 * border, caption and text colors to a SlimForm's own SetFrame, and for any other form sets them
 * through DWM once its handle exists. OpacityMenu returns a menu item whose children set and store
 * a transparency percentage.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SolreNia {
    internal static class WindowAppearance {
        [DllImport("dwmapi.dll")] private static extern int DwmSetWindowAttribute(IntPtr h, int attribute, ref int value, int size);
        internal static void Frame(Form form, Color border, Color caption, Color text) {
            if (form is SlimForm slim) { slim.SetFrame(border, caption, text); return; }
            // Without a handle there is nothing to color yet. StylePicker reapplies its theme on
            // HandleCreated, so this call is repeated then.
            if (!form.IsHandleCreated) return;
            try {
                int b = ColorTranslator.ToWin32(border), c = ColorTranslator.ToWin32(caption), t = ColorTranslator.ToWin32(text);
                DwmSetWindowAttribute(form.Handle, 34, ref b, 4); DwmSetWindowAttribute(form.Handle, 35, ref c, 4); DwmSetWindowAttribute(form.Handle, 36, ref t, 4);
            } catch (DllNotFoundException) { } catch (EntryPointNotFoundException) { }
        }
        internal static ToolStripMenuItem OpacityMenu(Form owner, string app, bool testing, string preferencesPath = null) {
            var path = preferencesPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), app, "transparency.txt"); var percent = 0;
            // Stored values are clamped to 0–50, and a missing or non-numeric file leaves 0, fully
            // opaque.
            if (!testing) try { int n; if (int.TryParse(File.ReadAllText(path), out n)) percent = Math.Max(0, Math.Min(50, n)); } catch { }
            var root = new ToolStripMenuItem("창 투명도"); Action<int, bool> apply = (n, save) => {
                // Opacity is one minus the percent, e.g. 30 gives 0.7. A stored 25 is applied but
                // checks no item, since the items only go in steps of ten.
                percent = Math.Max(0, Math.Min(50, n)); owner.Opacity = 1 - (double)percent / 100; root.Text = "창 투명도 · " + percent + "%";
                foreach (ToolStripMenuItem child in root.DropDownItems) child.Checked = (int)child.Tag == percent;
                if (save && !testing) try { Directory.CreateDirectory(Path.GetDirectoryName(path)); File.WriteAllText(path, percent.ToString()); } catch { MessageBox.Show(owner, "투명도는 적용했지만 설정을 저장하지 못했습니다.", "설정 저장"); }
            };
            for (var i = 0; i <= 50; i += 10) { var value = i; var item = new ToolStripMenuItem(i == 0 ? "0% · 불투명" : i + "%") { Tag = i }; item.Click += (_, __) => apply(value, true); root.DropDownItems.Add(item); }
            // This runs after the six items exist so that one of them gets checked, and it does
            // not write back the value that was just read.
            apply(percent, false); return root;
        }
    }
}
