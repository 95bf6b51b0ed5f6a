/*
 * A right-docked panel holds a download link and two PromoLink controls with a timed shimmer. A
 * stopwatch restarted on becoming visible drives the timer. From the 10-second mark on, the first
 * 1.5 seconds of each 10-second cycle animate at 33 ms ticks, and in between the timer sleeps
 * until the next cycle. OnLayout sizes the links and hands each one the shimmer width and its
 * offset.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace TaldeNix;

internal sealed class PromoPanel : Panel {
  public readonly LinkLabel DownloadLink = new LinkLabel {
    Text = "최신버전 무료다운", TextAlign = ContentAlignment.MiddleRight,
    LinkColor = Color.FromArgb(37, 99, 235), ActiveLinkColor = Color.FromArgb(25, 70, 170),
    Font = new Font("맑은 고딕", 10F, FontStyle.Bold), Cursor = Cursors.Hand, TabStop = true
  };
  public readonly PromoLink MonitorLink = new PromoLink("모니터", "https://vendor.example/products?category=%EB%AA%A8%EB%8B%88%ED%84%B0");
  public readonly PromoLink TvLink = new PromoLink("TV", "https://vendor.example/products?category=TV");
  readonly Timer timer = new Timer();
  readonly Stopwatch clock = new Stopwatch();
  public PromoPanel() {
    Dock = DockStyle.Right;
    Width = 334; Padding = new Padding(8, 0, 14, 0); Tag = "ribbon"; DoubleBuffered = true;
    Controls.Add(TvLink);
    Controls.Add(MonitorLink);
    Controls.Add(DownloadLink);
    DownloadLink.AccessibleName = DownloadLink.Text;
    // If the browser cannot be started, the download address is shown in a message box instead.
    DownloadLink.LinkClicked += (s,e) => { try { Process.Start(new ProcessStartInfo("https://vendor.example/downloads") { UseShellExecute=true }); } catch { MessageBox.Show(FindForm(), "브라우저에서 링크를 열지 못했습니다. https://vendor.example/downloads"); } };
    timer.Interval = 10000;
    timer.Tick += (s,e) => {
      // Example: at 23400 ms the phase is 3400, so it is inactive and the next interval is 6600,
      // landing on 30000 where phase 0 animates.
      int phase = (int)(clock.ElapsedMilliseconds % 10000);
      bool active = clock.ElapsedMilliseconds >= 10000 && phase < 1500;
      SetPhase(active ? phase : -1);
      timer.Interval = active ? 33 : Math.Max(1, 10000 - phase);
    };
  }
  internal void SetPhase(int milliseconds) { MonitorLink.Phase=TvLink.Phase=milliseconds; MonitorLink.Invalidate(); TvLink.Invalidate(); }
  protected override void OnLayout(LayoutEventArgs e) {
    base.OnLayout(e);
    // Example at width 334 and padding 8/14: available = 300, Monitor gets 165 and TV 135; at
    // height 60, height = 28 and y = 29.
    int available=Math.Max(30, ClientSize.Width-Padding.Horizontal-12), left=(int)(available*.55f), height=Math.Min(28, ClientSize.Height), y=Math.Max(28,(ClientSize.Height-height)/2+13);
    DownloadLink.Bounds=new Rectangle(Padding.Left, Math.Max(0,y-30), ClientSize.Width-Padding.Horizontal, 27);
    MonitorLink.Bounds=new Rectangle(Padding.Left, y, left, height);
    TvLink.Bounds=new Rectangle(MonitorLink.Right+12, y, available-left, height);
    MonitorLink.ShimmerWidth=TvLink.ShimmerWidth=ClientSize.Width; MonitorLink.ShimmerOffset=MonitorLink.Left; TvLink.ShimmerOffset=TvLink.Left; Invalidate();
  }
  protected override void OnPaint(PaintEventArgs e) {
    base.OnPaint(e);
    e.Graphics.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
    // A 2-pixel dot centred vertically on MonitorLink sits in the 12-pixel gap between the two
    // links.
    using var dot=new SolidBrush(Color.FromArgb(180,187,197)); e.Graphics.FillEllipse(dot,MonitorLink.Right+5,MonitorLink.Top+MonitorLink.Height/2f-1,2,2);
  }
  protected override void OnVisibleChanged(EventArgs e) {
    base.OnVisibleChanged(e);
    // Showing restarts the cycle from zero; hiding stops both and clears the phase with -1.
    if (Visible) { clock.Restart(); timer.Interval=10000; timer.Start(); } else { timer.Stop(); clock.Stop(); SetPhase(-1); }
  }
  protected override void Dispose(bool disposing) { if (disposing) timer.Dispose(); base.Dispose(disposing); }
}
