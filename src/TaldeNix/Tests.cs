/*
 * Runs self-checks on the code mappers and Compare, a live hardware scan, window renders in every
 * theme and the opacity menu. Output goes to a tests folder. The first failed Check throws, so
 * later checks are skipped, result.txt gets the exception text and the exit code is 1. On success
 * it records how many checks ran. A real machine with WMI, DXGI and a desktop session is needed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace TaldeNix;

internal static class Tests {
  /// <summary>
  /// Counts Check calls, including the failing one.
  /// </summary>
  static int count;
  static void Check(bool ok, string message) {
    count++;
    if (!ok) throw new Exception(message);
  }
  public static void Run() {
    var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tests");
    Directory.CreateDirectory(dir);
    try {
      Check(Hardware.TypeName(26) == "DDR4", "DDR4");
      Check(Hardware.TypeName(34) == "DDR5", "DDR5");
      Check(Hardware.TypeName(0) == "확인 불가", "unknown RAM");
      Check(Hardware.FormName(12) == "SO-DIMM", "laptop module");
      Check(Hardware.Bus(17) == "NVMe", "NVMe");
      Check(Hardware.Media(0) == "확인 불가", "never infer HDD from unknown");
      // 8589934592 is 8 × 2^30, so it exercises sizes beyond 32-bit range.
      Check(Hardware.Bytes(8589934592) == "8 GiB", "64 bit memory size");
      Check(Hardware.Compare(new[] { "DDR4" }, new[] { "DIMM" }, "DDR5", "DIMM").StartsWith("규격 불일치"), "generation mismatch");
      Check(Hardware.Compare(new[] { "DDR4" }, new[] { "DIMM" }, "DDR4", "SO-DIMM").StartsWith("규격 불일치"), "form mismatch");
      Check(Hardware.Compare(new[] { "확인 불가" }, new[] { "DIMM" }, "DDR4", "DIMM").StartsWith("판정 보류"), "unknown cannot approve");
      Check(Hardware.Compare(new string[0], new string[0], "DDR4", "DIMM").StartsWith("판정 보류"), "empty cannot approve");
      Check(Hardware.Compare(new[] { "DDR4" }, new[] { "DIMM" }, "DDR4", "DIMM").Contains("호환 확정은 아닙니다"), "matching not guaranteed");
      // These checks depend on the machine running the tests, since the scan is live.
      var scan = Hardware.Scan();
      Check(scan.Rows.Count > 10, "real hardware detected");
      Check(scan.Rows.Any(x => x.Section == "CPU"), "CPU detected");
      Check(scan.Rows.Any(x => x.Section == "메모리" && x.Field == "규격 / 형태"), "RAM modules detected");
      Check(scan.Rows.Any(x => x.Section == "SSD · HDD"), "storage detected");
      Check(scan.Rows.Any(x => x.Section == "그래픽카드" && x.Field == "모델"), "graphics card model from DXGI");
      Check(!scan.Rows.Any(x => x.Section == "파워") && !scan.Report().Contains("[파워"), "power section removed from inventory and report");
      // The report lists every scanned section and the checklist, and query notices come after
      // the checklist.
      var report = scan.Report(); var partial = new Snapshot(); partial.Errors.Add("Win32_BIOS: notice"); var partialReport = partial.Report();
      Check(scan.Rows.All(x => report.Contains("[" + x.Section + "]")) && report.Contains(Hardware.Checklist) && partialReport.IndexOf("조회 안내: Win32_BIOS") > partialReport.IndexOf(Hardware.Checklist), "report sections, checklist, then notices");
      // UTF8Encoding(true) writes a byte-order mark at the start of the file.
      File.WriteAllText(Path.Combine(dir, "hardware.txt"), scan.Report(), new System.Text.UTF8Encoding(true));

      using var form = new MainWindow(true);
      form.Show();
      Application.DoEvents();
      // The help button sits left of the window buttons, and the close button is the rightmost.
      var caption = form.Controls.Cast<Control>().First(c => "brinozo.chrome".Equals(c.Tag)).Controls.Cast<Control>().ToList();
      Check(caption.First(c => c.Text == "지원 · F1").Right <= caption.First(c => c.Text == "—").Left && caption.Max(c => c.Right) == caption.First(c => c.Text == "×").Right, "help button left of the window buttons");
      // Rendering at the minimum size tests each style under the tightest layout.
      form.Size = form.MinimumSize;
      for (int i = 0; i < Theme.All.Length; i++) {
        form.Styles.SelectStyle(i);
        Application.DoEvents();
        Check(form.BackColor == Theme.All[i].Background, "style applied");
        form.TestRender(scan, Path.Combine(dir, $"style-{i}.png"));
      }
      // Choosing a level of the opacity submenu sets the window's opacity and the submenu's text.
      var opacity = SolreNia.WindowAppearance.OpacityMenu(form, "TaldeNix", true);
      // The fourth submenu item is expected to be the 30% level, which the check ties to an
      // opacity of 0.7.
      opacity.DropDownItems[3].PerformClick();
      Check(Math.Abs(form.Opacity - 0.7) < 0.001 && opacity.Text == "창 투명도 · 30%", "opacity 30% gives 0.7");
      form.Close();
      File.WriteAllText(Path.Combine(dir, "result.txt"), $"PASS: {count} assertions. Live WMI/DXGI scan and UI render completed.");
    } catch (Exception ex) {
      // Any failure overwrites result.txt with the exception text, so a stale PASS line cannot
      // remain.
      File.WriteAllText(Path.Combine(dir, "result.txt"), ex.ToString());
      Environment.ExitCode = 1;
    }
  }
}
