/*
 * Entry point that turns on DPI awareness and visual styles, then runs Tests and exits when
 * --self-test is among the arguments, or otherwise shows MainWindow.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SolreNia;

namespace TaldeNix {
    static class Program {
        // DPI/해상도 무관 선명한 렌더링 (Windows 배율 125%·150% 등에서
        // 전체 흐림·레이아웃 깨짐 방지)
        [DllImport("user32.dll")]
        static extern bool SetProcessDPIAware();

        [STAThread]
        static void Main(string[] args) {
            SetProcessDPIAware();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Contains("--self-test")) {
                Tests.Run();
                return;
            }
            Application.Run(new MainWindow(false));
        }
    }
}
