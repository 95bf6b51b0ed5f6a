using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolreNia {
    /// <summary>지원 센터 — F1 또는 "지원 · F1" 버튼으로 여는 모달 대화상자</summary>
    internal static class SupportCenter {
        internal static void Attach(Form form) {
            // KeyPreview lets the form see F1 before the focused child control does.
            form.KeyPreview = true;
            form.KeyDown += (s, e) => {
                if (e.KeyCode == Keys.F1) { e.Handled = true; Show(form); }
            };
        }

        internal static void Show(Form owner) {
            using (var dialog = new Form {
                Text = "지원", Font = owner.Font, ClientSize = new Size(380, 130),
                FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent,
                MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false
            }) {
                var close = new Button { Text = "닫기", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Height = 38 };
                // The owner's title carries the program name and version.
                dialog.Controls.Add(new Label { Text = owner.Text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                dialog.Controls.Add(close);
                dialog.AcceptButton = dialog.CancelButton = close;
                dialog.ShowDialog(owner);
            }
        }
    }
}
