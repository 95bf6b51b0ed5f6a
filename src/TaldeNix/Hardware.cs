/*
 * Collects a hardware inventory from WMI/CIM queries and DXGI into a Snapshot of section, device,
 * field and value rows, then renders it as a text report followed by a purchase checklist. Scan
 * runs its queries in a fixed order, and each WMI query goes through Query, which records a
 * failure in Snapshot.Errors instead of aborting, so a partial snapshot is still returned. Memory
 * modules also fill RamTypes and RamForms, which Compare uses to judge a candidate DDR generation
 * and module form. Gpu reads adapters by calling COM methods through their vtable slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;

namespace TaldeNix;

/// <summary>
/// One report row; Source names where the value came from, or a caveat about it, and is printed in
/// brackets after the value.
/// </summary>
public sealed class Entry {
  public string Section, Device, Field, Value, Source;
  public Entry(string s, string d, string f, string v, string source) { Section = s; Device = d; Field = f; Value = v; Source = source; }
}
public sealed class Snapshot {
  public readonly List<Entry> Rows = new List<Entry>();
  public readonly List<string> Errors = new List<string>(), RamTypes = new List<string>(), RamForms = new List<string>();
  public DateTime Time = DateTime.Now;
  /// <summary>
  /// Blank or whitespace values are stored as Hardware.Unknown, so every row prints something and
  /// callers can pass raw query text unchecked.
  /// </summary>
  public void Add(string s, string d, string f, string v, string source) {
    Rows.Add(new Entry(s, d, f, string.IsNullOrWhiteSpace(v) ? Hardware.Unknown : v, source));
  }
  public string Report() {
    var sb = new StringBuilder("이노스마이첵 v1.0.4 | PC 부품 확인 보고서\r\n");
    sb.Append("확인 시각: " + Time.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n");
    // GroupBy keeps sections in order of first appearance, so the memory summary row added late in
    // Scan still prints under the first 요약 heading.
    foreach (var g in Rows.GroupBy(x => x.Section)) {
      sb.Append("\r\n[" + g.Key + "]\r\n");
      foreach (var e in g) sb.Append(e.Device + " / " + e.Field + ": " + e.Value + " [" + e.Source + "]\r\n");
    }
    // The checklist always follows the rows and comes before any query notices.
    sb.Append("\r\n[구매 전 확인]\r\n" + Hardware.Checklist);
    foreach (var e in Errors) sb.Append("\r\n조회 안내: " + e);
    return sb.ToString();
  }
}
public static class Hardware {
  public const string Unknown = "확인 불가",
    Checklist = "메모리: DDR 세대, DIMM/SO-DIMM, ECC/버퍼 여부, 슬롯 수, 모듈당 용량, CPU·보드 지원 속도와 QVL을 확인하세요. 같은 규격이어도 혼용 및 XMP/EXPO 동작은 보장되지 않습니다.\r\n\r\n" +
      "CPU: 정확한 메인보드 모델·리비전의 CPU 지원 목록과 필요한 BIOS 버전을 확인하세요. 소켓 이름만으로 호환을 확정할 수 없습니다.\r\n\r\n" +
      "SSD/HDD: M.2는 외형입니다. NVMe/SATA 지원, 2242/2280 등 길이, 남는 포트·슬롯, 레인 공유를 보드 설명서에서 확인하세요. 장착된 디스크만으로 빈 슬롯 수는 알 수 없습니다.\r\n\r\n" +
      "그래픽카드: PCIe 슬롯, 케이스 길이·두께, 파워 정격과 보조전원 커넥터를 확인하세요.\r\n\r\n" +
      "이 결과는 현재 PC가 보고한 정보입니다. 부품 구매 전 제조사 지원 목록 확인이 필요하며, 자동 호환 보증이나 실시간 클럭 측정은 제공하지 않습니다.";
  public static string TypeName(ulong n) => n switch {20=>"DDR",21 or 22=>"DDR2",24=>"DDR3",26=>"DDR4",27=>"LPDDR",28=>"LPDDR2",29=>"LPDDR3",30=>"LPDDR4",34=>"DDR5",35=>"LPDDR5",_=>Unknown};
  public static string FormName(ulong n) => n==8?"DIMM":n==12?"SO-DIMM":Unknown;
  public static string Bus(ulong n) => n switch {1=>"SCSI",3=>"ATA",7=>"USB",8=>"RAID (하위 연결 확인 필요)",10=>"SAS",11=>"SATA",15=>"가상 디스크",16=>"Storage Spaces",17=>"NVMe",_=>Unknown};
  public static string Media(ulong n) => n switch {3=>"HDD",4=>"SSD",5=>"SCM",_=>Unknown};
  /// <summary>
  /// Divides by 2^30: 8589934592 gives "8 GiB" and 1610612736 gives "1.5 GiB"; zero becomes Unknown
  /// rather than "0 GiB".
  /// </summary>
  public static string Bytes(ulong n) => n==0?Unknown:(n/1073741824.0).ToString("0.##")+" GiB";
  /// <summary>
  /// Any exception while reading the property yields "", and a null property converts to "", so
  /// callers only ever see trimmed text.
  /// </summary>
  public static string Text(ManagementBaseObject r, string key) { try { return Convert.ToString(r[key]).Trim(); } catch { return ""; } }
  /// <summary>
  /// Empty, non-numeric or negative text parses to 0, which the row builders treat as Unknown.
  /// </summary>
  public static ulong Number(ManagementBaseObject r, string key) { return ulong.TryParse(Text(r, key), out var number) ? number : 0; }
  static void Query(Snapshot s, string scope, string cls, Action<ManagementObject> read) {
    try {
      // Exceptions from connecting, enumerating or the read callback itself are caught below; rows
      // added before the failure stay in the snapshot.
      using var searcher = new ManagementObjectSearcher(new ManagementScope(scope), new ObjectQuery("SELECT * FROM " + cls), new EnumerationOptions { Timeout = TimeSpan.FromSeconds(12), ReturnImmediately = true });
      using var values = searcher.Get();
      foreach (ManagementObject item in values) using (item) read(item);
    } catch (Exception e) { s.Errors.Add(cls + ": 조회하지 못했습니다 (" + e.GetType().Name + "). 권한 또는 장치 드라이버가 정보를 제공하지 않을 수 있습니다."); }
  }
  static void Wmi(Snapshot s, string cls, Action<ManagementObject> read) { Query(s, @"root\cimv2", cls, read); }
  public static Snapshot Scan() {
    var s = new Snapshot();
    Wmi(s, "Win32_ComputerSystem", r => { s.Add("요약", "PC", "제조사 / 모델", Text(r, "Manufacturer") + " / " + Text(r, "Model"), "Windows WMI"); s.Add("요약", "PC", "시스템", Text(r, "SystemType"), "Windows WMI"); });
    Wmi(s, "Win32_OperatingSystem", r => s.Add("요약", "Windows", "버전", Text(r, "Caption") + " / " + Text(r, "Version") + " / " + Text(r, "OSArchitecture"), "Windows WMI"));
    Wmi(s, "Win32_Processor", r => { var n = Text(r, "Name"); s.Add("CPU", n, "모델", n, "Windows WMI"); s.Add("CPU", n, "코어 / 논리 프로세서", Text(r, "NumberOfCores") + " / " + Text(r, "NumberOfLogicalProcessors"), "Windows WMI"); s.Add("CPU", n, "소켓 표기 (펌웨어)", Text(r, "SocketDesignation"), "SMBIOS · 정확한 소켓은 보드 사양 확인"); s.Add("CPU", n, "최대 속도 보고값", Number(r, "MaxClockSpeed") == 0 ? Unknown : Text(r, "MaxClockSpeed") + " MHz", "WMI · 부스트/실시간 측정 아님"); });
    Wmi(s, "Win32_BaseBoard", r => { var n = Text(r, "Product"); s.Add("메인보드", n, "제조사", Text(r, "Manufacturer"), "SMBIOS"); s.Add("메인보드", n, "모델", n, "SMBIOS"); s.Add("메인보드", n, "리비전 표기", Text(r, "Version"), "SMBIOS · 제품 인쇄와 대조"); });
    Wmi(s, "Win32_BIOS", r => s.Add("메인보드", "BIOS", "버전 / 날짜", Text(r, "SMBIOSBIOSVersion") + " / " + Text(r, "ReleaseDate").Split('.')[0], "SMBIOS"));
    // The memory lambda mutates these captured counters, so the summary row below must be added
    // after that query runs.
    ulong total = 0; int modules = 0;
    // The fallback label uses the already-incremented counter, so the first unnamed module is "모듈
    // 1"; SMBIOSMemoryType is tried first and MemoryType only when it maps to Unknown.
    Wmi(s, "Win32_PhysicalMemory", r => { modules++; total += Number(r, "Capacity"); var loc = Text(r, "DeviceLocator"); if (loc.Length == 0) loc = "모듈 " + modules; var type = TypeName(Number(r, "SMBIOSMemoryType")); if (type == Unknown) type = TypeName(Number(r, "MemoryType")); var form = FormName(Number(r, "FormFactor"));
      // Each module adds exactly one type and one form, Unknown included, so a single unrecognised
      // module makes Compare withhold its verdict.
      s.RamTypes.Add(type); s.RamForms.Add(form);
      s.Add("메모리", loc, "규격 / 형태", type + " / " + form, "SMBIOS"); s.Add("메모리", loc, "용량", Bytes(Number(r, "Capacity")), "SMBIOS"); s.Add("메모리", loc, "제조사 / 모델", Text(r, "Manufacturer") + " / " + Text(r, "PartNumber"), "SMBIOS");
      s.Add("메모리", loc, "설정 속도", Number(r, "ConfiguredClockSpeed") == 0 ? Unknown : Text(r, "ConfiguredClockSpeed") + " MHz (WMI 보고 단위)", "ConfiguredClockSpeed");
      s.Add("메모리", loc, "모듈 속도", Number(r, "Speed") == 0 ? Unknown : Text(r, "Speed") + " MHz (WMI 보고 단위)", "Speed · XMP/EXPO 최대값 보장 아님");
      s.Add("메모리", loc, "데이터 폭 / 전체 폭", Number(r, "DataWidth") == 0 ? Unknown : Text(r, "DataWidth") + " / " + Text(r, "TotalWidth") + " bit", "SMBIOS · ECC 활성화 여부는 별도 확인");
      // The reported value is divided by 1000 and shown in volts, e.g. 1200 gives "1.2 V".
      s.Add("메모리", loc, "설정 전압", Number(r, "ConfiguredVoltage") == 0 ? Unknown : (Number(r, "ConfiguredVoltage") / 1000.0).ToString("0.###") + " V", "SMBIOS"); });
    s.Add("요약", "메모리", "장착 용량 / 모듈", Bytes(total) + " / " + modules + "개 감지", "SMBIOS");
    ulong slots = 0, max = 0;
    // Only arrays whose Use is 3 are counted. MaxCapacityEx wins when nonzero, else MaxCapacity;
    // the sum is multiplied by 1024 to give bytes, e.g. 67108864 gives 68719476736, shown as "64
    // GiB".
    Wmi(s, "Win32_PhysicalMemoryArray", r => { if (Number(r, "Use") != 3) return; slots += Number(r, "MemoryDevices"); var ex = Number(r, "MaxCapacityEx"); max += (ex > 0 ? ex : Number(r, "MaxCapacity")) * 1024; });
    // No reported slots yields Unknown instead of "0개 슬롯".
    s.Add("메모리", "전체", "슬롯 수", slots == 0 ? Unknown : modules + "개 모듈 감지 / " + slots + "개 슬롯 보고", "SMBIOS · 온보드 메모리 포함 가능");
    s.Add("메모리", "전체", "최대 용량 보고값", Bytes(max), "SMBIOS · 실제 지원 용량은 제조사 확인");
    s.Add("메모리", "속도 안내", "숫자 읽는 방법", "예: DDR4 / 3200. WMI는 MHz로 정의하지만 DDR 펌웨어는 유효 전송률(MT/s)에 해당하는 값을 보고할 수 있습니다. 실제 클럭으로 단정하거나 값을 두 배로 계산하지 않습니다.", "Windows/SMBIOS 보고값 · 실측 아님");
    // A DXGI failure is recorded as its own notice; zero dedicated memory gets explanatory text
    // rather than Unknown.
    try { foreach (var g in Gpu.Read()) { s.Add("그래픽카드", g.Item1, "모델", g.Item1, "DXGI"); s.Add("그래픽카드", g.Item1, "전용 비디오 메모리", g.Item2 == 0 ? "전용 메모리 0 · 공유 메모리 사용 가능" : Bytes(g.Item2), "DXGI · 공유 시스템 RAM 제외"); } } catch (Exception e) { s.Errors.Add("DXGI: " + e.GetType().Name + " · 전용 메모리 확인 불가"); }
    Wmi(s, "Win32_VideoController", r => s.Add("그래픽카드", Text(r, "Name"), "드라이버", Text(r, "DriverVersion"), "Windows WMI"));
    var diskCount = 0;
    // Size is shown in binary and decimal units: 1000204886016 gives "931.51 GiB · 1000.2 GB".
    // HealthStatus "0", "1" and "2" are mapped; anything else is Unknown.
    Query(s, @"root\Microsoft\Windows\Storage", "MSFT_PhysicalDisk", r => { diskCount++; var n = Text(r, "FriendlyName") + " [" + Text(r, "DeviceId") + "]"; s.Add("SSD · HDD", n, "종류 / 연결", Media(Number(r, "MediaType")) + " / " + Bus(Number(r, "BusType")), "Windows Storage"); s.Add("SSD · HDD", n, "용량", Bytes(Number(r, "Size")) + " · " + (Number(r, "Size") / 1000000000.0).ToString("0.#") + " GB", "Windows Storage"); s.Add("SSD · HDD", n, "상태", Text(r, "HealthStatus") == "0" ? "정상 보고 (수명 보증 아님)" : Text(r, "HealthStatus") == "1" ? "주의" : Text(r, "HealthStatus")=="2"?"비정상":Unknown, "Windows Storage · SMART 전체 검사 아님"); });
    // The fallback runs whenever the storage namespace produced no disks, whether it returned none
    // or failed.
    if (diskCount == 0) Wmi(s, "Win32_DiskDrive", r => { var n = Text(r, "Model"); s.Add("SSD · HDD", n, "용량", Bytes(Number(r, "Size")), "WMI 대체 조회"); s.Add("SSD · HDD", n, "SSD/HDD · 실제 연결", "확인 불가 · 드라이버 인터페이스 표기: " + Text(r, "InterfaceType"), "SCSI 표기로 NVMe/SATA 구분 불가"); });
    return s;
  }
  /// <summary>
  /// Installed values are deduplicated first. For installed {DDR4, DDR4} and {DIMM}, candidate DDR4
  /// with SO-DIMM hits the mismatch branch, while DDR4 with DIMM reaches the final line.
  /// </summary>
  public static string Compare(IEnumerable<string> types, IEnumerable<string> forms, string type, string form) {
    var distinctTypes = types.Distinct().ToArray(); var distinctForms = forms.Distinct().ToArray();
    if (distinctTypes.Length == 0 || distinctForms.Length == 0 || distinctTypes.Contains(Unknown) || distinctForms.Contains(Unknown))
      return "판정 보류 · 현재 메모리 규격을 확인할 수 없습니다. 보드 설명서를 확인하세요.";
    if (distinctTypes.Any(x => x != type) || distinctForms.Any(x => x != form))
      return "규격 불일치 · 현재 장착 메모리와 DDR 세대 또는 모듈 형태가 다릅니다. 구매 전 보드 지원 규격을 확인하세요.";
    return "기본 규격 일치 · 호환 확정은 아닙니다. 용량·속도·ECC/버퍼·QVL·BIOS와 빈 슬롯을 추가 확인하세요.";
  }
}
internal static class Gpu {
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  struct Desc { [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string Name; public uint Vendor, Device, SubSys, Revision; public UIntPtr DedicatedVideo, DedicatedSystem, SharedSystem; public uint LuidLow; public int LuidHigh; }
  [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int EnumAdapter(IntPtr self, uint index, out IntPtr adapter);
  [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int GetDesc(IntPtr self, out Desc desc);
  [DllImport("dxgi.dll")] static extern int CreateDXGIFactory(ref Guid id, out IntPtr factory);
  /// <summary>
  /// Reads the object's vtable pointer, then the function pointer at slot × pointer size; on
  /// 64-bit, slot 7 is byte offset 56.
  /// </summary>
  static T Method<T>(IntPtr p, int slot) { return Marshal.GetDelegateForFunctionPointer<T>(Marshal.ReadIntPtr(Marshal.ReadIntPtr(p), slot * IntPtr.Size)); }
  public static List<Tuple<string, ulong>> Read() {
    var list = new List<Tuple<string, ulong>>();
    var id = new Guid("7b7166ec-21c7-44ae-b21a-c9ae321ae369"); IntPtr factory;
    // A failing HRESULT throws here; Scan catches it.
    Marshal.ThrowExceptionForHR(CreateDXGIFactory(ref id, out factory));
    try {
      var enumerate = Method<EnumAdapter>(factory, 7);
      // At most 32 adapters are read. The loop stops early on the one end-of-list HRESULT; any
      // other failure throws.
      for (uint i = 0; i < 32; i++) {
        IntPtr adapter; var r = enumerate(factory, i, out adapter);
        if (r == unchecked((int)0x887A0002)) break;
        Marshal.ThrowExceptionForHR(r);
        // Adapters whose Vendor is 0x1414 are skipped. The finally releases each adapter even when
        // GetDesc throws.
        try { Desc d; Marshal.ThrowExceptionForHR(Method<GetDesc>(adapter, 8)(adapter, out d)); if (d.Vendor != 0x1414) list.Add(Tuple.Create(d.Name, (ulong)d.DedicatedVideo)); }
        finally { Marshal.Release(adapter); }
      }
    } finally { Marshal.Release(factory); }
    // The factory has been released by the outer finally, even when enumeration threw.
    return list;
  }
}
