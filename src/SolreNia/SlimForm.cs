/*
 * Borderless window that draws its own 1-pixel frame and a top caption strip with title, help and
 * window buttons, and handles its own moving and resizing. Hit turns a client point into a numeric
 * zone code. WndProc uses that code when the default hit-test answer is 1, and ResizeFilter
 * applies the same codes while the mouse is over child controls. The caption strip is attached to
 * the form only in OnLoad, after the help button is inserted. SetFrame recolours the strip and the
 * border, and SetFullScreenChrome hides both and turns Hit off.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolreNia {
    /// <summary>미니멀 프레임 — 1px 테두리 + 캡션 + 최소화·최대화·닫기 버튼, 모서리 리사이즈</summary>
    public class SlimForm : Form {
        readonly Panel chrome = new Panel { Dock = DockStyle.Top, Height = 34, Tag = "brinozo.chrome" };
        readonly Label title = new Label {
            Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(12, 0, 0, 0), AutoEllipsis = true
        };
        /// <summary>
        /// Stored so that OnLoad can reapply them through SetFrame and OnPaint draws the border in
        /// the current colour.
        /// </summary>
        Color border = Color.FromArgb(220, 224, 229), caption = Color.White, captionText = Color.FromArgb(40, 48, 60);
        bool fullScreen;
        /// <summary>
        /// Created once, when the handle is first made, and removed again in Dispose so the
        /// application-wide filter stops acting for this form.
        /// </summary>
        ResizeFilter filter;

        public SlimForm() {
            FormBorderStyle = FormBorderStyle.None;
            // The 1-pixel padding keeps docked children off the border line that OnPaint draws.
            Padding = new Padding(1);
            chrome.Controls.Add(title);
            AddChrome("—", () => WindowState = FormWindowState.Minimized);
            AddChrome("□", ToggleMaximize);
            AddChrome("×", Close);
            title.MouseDown += (s, e) => {
                // Sends the same press message that ResizeFilter sends, but with 2 in place of a
                // border code, so pressing on the title moves the window.
                if (e.Button == MouseButtons.Left) { ReleaseCapture(); SendMessage(Handle, 0xA1, (IntPtr)2, IntPtr.Zero); }
            };
            title.DoubleClick += (s, e) => ToggleMaximize();
            TextChanged += (s, e) => title.Text = Text;
            // Repaints on every size change so the border rectangle follows the new client size.
            Resize += (s, e) => Invalidate();
        }

        void AddChrome(string text, Action action) {
            var b = new Button {
                Text = text, Dock = DockStyle.Right, Width = 40,
                FlatStyle = FlatStyle.Flat, TabStop = false
            };
            b.FlatAppearance.BorderSize = 0;
            b.Click += (s, e) => action();
            // Of the controls docked Right, the one added last sits nearest the edge, so the close
            // button is the rightmost.
            chrome.Controls.Add(b);
        }

        void ToggleMaximize() {
            // Taking the current screen's working area keeps a maximized borderless window within
            // that area.
            MaximizedBounds = Screen.FromControl(this).WorkingArea;
            WindowState = WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
        }

        internal void SetFrame(Color b, Color c, Color t) {
            border = b; caption = c; captionText = t;
            chrome.BackColor = c;
            foreach (Control x in chrome.Controls) { x.BackColor = c; x.ForeColor = t; }
            Invalidate();
        }

        protected override void OnLoad(EventArgs e) {
            var help = new Button {
                Text = "지원 · F1", Dock = DockStyle.Right, Width = 88,
                FlatStyle = FlatStyle.Flat
            };
            help.FlatAppearance.BorderSize = 0;
            help.Click += (s, a) => SupportCenter.Show(this);
            // The help button is added after the window buttons and moved just behind the title in
            // docking order, so it sits to their left.
            chrome.Controls.Add(help);
            chrome.Controls.SetChildIndex(help, 1);
            SupportCenter.Attach(this);
            Controls.Add(chrome);
            title.Text = Text;
            // Reapplies the stored colours so the help button, which did not exist at any earlier
            // SetFrame call, gets them too.
            SetFrame(border, caption, captionText);
            base.OnLoad(e);
        }

        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            if (filter == null) { filter = new ResizeFilter(this); Application.AddMessageFilter(filter); }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && filter != null) { Application.RemoveMessageFilter(filter); filter = null; }
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            // Width and Height are reduced by one because DrawRectangle covers its far edge.
            // Drawing is skipped in full screen, where the padding is 0.
            if (!fullScreen) using (var p = new Pen(border, 1)) e.Graphics.DrawRectangle(p, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }

        protected void SetFullScreenChrome(bool full) {
            fullScreen = full;
            chrome.Visible = !full;
            Padding = new Padding(full ? 0 : 1);
        }

        #region 프레임 리사이즈

        /// <summary>
        /// Returns 1 for any point that is not a resize zone, including full screen, maximized or
        /// minimized states and points outside the form. Corners use a 22-pixel square and edges a
        /// 10-pixel band. On a 400x300 form, (395, 150) gives 11 and (390, 290) gives 17. Only the
        /// top-right corner also requires an edge band, so (380, 15) gives 1 while (15, 15) gives
        /// 13.
        /// </summary>
        int Hit(Point p) {
            if (fullScreen || WindowState != FormWindowState.Normal ||
                p.X < 0 || p.Y < 0 || p.X >= Width || p.Y >= Height) return 1;
            const int b = 10, c = 22; // 엣지 / 모서리 두께
            bool l = p.X < b, r = p.X >= Width - b, t = p.Y < b, u = p.Y >= Height - b;
            if (p.X < c && p.Y < c) return 13;
            if (p.X >= Width - c && p.Y < c && (r || t)) return 14;
            if (p.X < c && p.Y >= Height - c) return 16;
            if (p.X >= Width - c && p.Y >= Height - c) return 17;
            if (l) return 10;
            if (r) return 11;
            if (t) return 12;
            if (u) return 15;
            return 1;
        }

        protected override void WndProc(ref Message m) {
            base.WndProc(ref m);
            // Replaces the base result only when it is 1. The point comes from the current cursor
            // position, not from the message.
            if (m.Msg == 0x84 && m.Result.ToInt32() == 1) m.Result = (IntPtr)Hit(PointToClient(Cursor.Position));
        }

        // 자식 컨트롤 위에서의 리사이즈 커서·드래그 대응
        sealed class ResizeFilter : IMessageFilter {
            readonly SlimForm owner;
            internal ResizeFilter(SlimForm f) { owner = f; }
            public bool PreFilterMessage(ref Message m) {
                // Only these three mouse message codes are handled; every other message passes
                // through untouched.
                if (m.Msg != 0x200 && m.Msg != 0x201 && m.Msg != 0x20) return false;
                if (owner.IsDisposed || !owner.Visible) return false;
                var c = Control.FromChildHandle(m.HWnd);
                // Skips controls of other forms and any control holding capture, so a drag already
                // under way inside a child is not taken over.
                if (c == null || c.FindForm() != owner || c.Capture) return false;
                var h = owner.Hit(owner.PointToClient(Cursor.Position));
                if (h == 1) return false;
                Cursor.Current = h == 13 || h == 17 ? Cursors.SizeNWSE : h == 14 || h == 16 ? Cursors.SizeNESW :
                    (h == 10 || h == 11) ? Cursors.SizeWE : Cursors.SizeNS;
                // On a press, hands the zone code to the form's press message and returns true so
                // the child never receives the click.
                if (m.Msg == 0x201) { ReleaseCapture(); SendMessage(owner.Handle, 0xA1, (IntPtr)h, IntPtr.Zero); }
                return true;
            }
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")] static extern bool ReleaseCapture();
        [System.Runtime.InteropServices.DllImport("user32.dll")] static extern IntPtr SendMessage(IntPtr h, int m, IntPtr w, IntPtr l);
        #endregion
    }
}
