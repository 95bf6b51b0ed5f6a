/*
 * Scans the PC's hardware on a background thread, then shows the resulting snapshot in a sectioned
 * table and a memory purchase check. Scan stores the result in data, and Render filters data.Rows
 * by the section picked in the left list, or swaps the table for the check panel. Compare runs
 * Hardware.Compare on the snapshot's memory types and forms against the two drop-downs. Save and
 * copy both use data.Report() and stay disabled until a snapshot exists. In test mode the
 * automatic scan is skipped, and TestRender injects a snapshot and draws the window to an image.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Linq;
using SolreNia;
namespace TaldeNix{public sealed class MainWindow:SlimForm{
 /// <summary>
 /// These are not readonly because the StylePicker callback replaces them, and the nav drawing
 /// reads their current values.
 /// </summary>
 Color accent=Color.FromArgb(35,92,224),ink=Color.FromArgb(27,44,73);
 internal StylePicker Styles;
 readonly ListBox nav=new ListBox();
 readonly ListView rows=new ListView();
 readonly Label title=new Label(),hint=new Label(),status=new Label();
 readonly Button refresh=new Button(),save=new Button(),copy=new Button();
 readonly Panel content=new Panel(),check=new Panel();
 readonly ComboBox ramType=new ComboBox(),ramForm=new ComboBox();
 readonly Label verdict=new Label();
 /// <summary>
 /// This is null until the first successful scan, and every consumer checks for that before using
 /// it.
 /// </summary>
 Snapshot data;
 /// <summary>
 /// This stops overlapping scans, since both the Shown event and the refresh button call Scan.
 /// </summary>
 bool busy;
 public MainWindow(bool test=false){
  Text="이노스마이첵  v1.0.5";Size=new Size(1260,820);MinimumSize=new Size(980,680);StartPosition=FormStartPosition.CenterScreen;
  Font=new Font("맑은 고딕",10);BackColor=Color.FromArgb(244,247,252);ForeColor=ink;Icon=Icon.ExtractAssociatedIcon(Application.ExecutablePath);
  var top=new Panel{Dock=DockStyle.Top,Height=110,BackColor=accent,Padding=new Padding(28,16,28,14)};
  top.Controls.Add(new Label{Text="이노스마이첵",Font=new Font(Font.FontFamily,24,FontStyle.Bold),ForeColor=Color.White,Dock=DockStyle.Top,Height=48});
  top.Controls.Add(new Label{Text="내 PC를 알고, 알맞게 업그레이드하세요.",ForeColor=Color.White,Dock=DockStyle.Bottom,Height=28});
  top.Controls.Add(new PromoPanel{Width=350,BackColor=Color.White});
  var toolbar=new FlowLayoutPanel{Dock=DockStyle.Top,Height=62,Padding=new Padding(20,10,0,0)};
  ConfigureButton(refresh,"다시 확인",async (s,e)=>await Scan());ConfigureButton(save,"보고서 저장",(s,e)=>SaveReport());ConfigureButton(copy,"정보 복사",(s,e)=>CopyReport());
  toolbar.Controls.AddRange(new Control[]{refresh,save,copy});save.Enabled=copy.Enabled=false;
  var bottom=new Panel{Dock=DockStyle.Bottom,Height=58,Padding=new Padding(20,7,20,4)};status.Text="PC 정보를 확인할 준비가 되었습니다.";status.Dock=DockStyle.Fill;status.TextAlign=ContentAlignment.MiddleLeft;bottom.Controls.Add(status);
  nav.Dock=DockStyle.Left;nav.Width=190;nav.BorderStyle=BorderStyle.None;nav.BackColor=Color.White;nav.Font=new Font(Font.FontFamily,12);nav.ItemHeight=46;nav.DrawMode=DrawMode.OwnerDrawFixed;
  nav.Items.AddRange(new object[]{"전체 요약","CPU","메모리","메인보드","그래픽카드","SSD · HDD","구매 전 체크"});
  // The selected item gets an accent fill at alpha 35 plus accent text, and a negative index (an
  // empty list) draws nothing.
  nav.DrawItem+=(sender,e)=>{if(e.Index<0)return;bool active=(e.State&DrawItemState.Selected)!=0;using(var b=new SolidBrush(active?Color.FromArgb(35,accent):nav.BackColor))e.Graphics.FillRectangle(b,e.Bounds);TextRenderer.DrawText(e.Graphics,Convert.ToString(nav.Items[e.Index]),nav.Font,new Rectangle(e.Bounds.X+20,e.Bounds.Y,e.Bounds.Width-20,e.Bounds.Height),active?accent:ink,TextFormatFlags.VerticalCenter);};
  nav.SelectedIndexChanged+=(s,e)=>Render();
  content.Dock=DockStyle.Fill;content.Padding=new Padding(24,10,24,10);
  title.Dock=DockStyle.Top;title.Height=44;title.Font=new Font(Font.FontFamily,18,FontStyle.Bold);
  hint.Dock=DockStyle.Top;hint.Height=58;
  // Resize is hooked before the columns exist, which is why FitColumns checks the column count.
  rows.Dock=DockStyle.Fill;rows.View=View.Details;rows.FullRowSelect=true;rows.GridLines=false;rows.BorderStyle=BorderStyle.None;rows.MultiSelect=false;rows.Resize+=(s,e)=>FitColumns();
  rows.Columns.Add("장치",220);rows.Columns.Add("항목",185);rows.Columns.Add("확인 결과",390);rows.Columns.Add("정보 출처 / 확인 범위",260);
  // A double-click shows every cell of the row, separated by blank lines, so values cut off by
  // column width can be read.
  rows.DoubleClick+=(s,e)=>{if(rows.SelectedItems.Count>0)MessageBox.Show(this,string.Join("\r\n\r\n",rows.SelectedItems[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x=>x.Text)),"상세 정보",MessageBoxButtons.OK,MessageBoxIcon.Information);};
  check.Dock=DockStyle.Fill;BuildCheck();
  // The control added last docks first, so the title takes the top edge, the hint sits below it,
  // and check and rows fill the rest. Only one of those two is visible at a time.
  content.Controls.Add(rows);content.Controls.Add(check);content.Controls.Add(hint);content.Controls.Add(title);
  var center=new Panel{Dock=DockStyle.Fill,Padding=new Padding(20,0,20,0)};center.Controls.Add(content);center.Controls.Add(nav);
  // By the same rule, top is outermost, the toolbar sits under it, bottom takes the lower edge and
  // center fills the rest.
  Controls.Add(center);Controls.Add(bottom);Controls.Add(toolbar);Controls.Add(top);
  // Setting the index fires Render while data is still null, which gives an empty table. The style
  // callback recolors the accent, text and verdict, then repaints nav.
  nav.SelectedIndex=0;Styles=new StylePicker(this,"TaldeNix",test,t=>{accent=t.Accent;ink=t.Text;verdict.ForeColor=t.Accent;nav.Invalidate();});toolbar.Controls.Add(Styles);Styles.Restore();
  if(!test)Shown+=async(s,e)=>await Scan();
 }
 /// <summary>
 /// A failure to open the URL is shown in a message box rather than thrown.
 /// </summary>
 void Link(FlowLayoutPanel p,string text,string url){var l=new LinkLabel{Text=text,AutoSize=true,LinkColor=accent,Font=new Font(Font.FontFamily,9),Margin=new Padding(2,0,12,0)};l.LinkClicked+=(s,e)=>{try{Process.Start(url);}catch(Exception ex){MessageBox.Show(this,ex.Message,"브라우저 열기 실패");}};p.Controls.Add(l);}
 void ConfigureButton(Button b,string text,EventHandler click){b.Text=text;b.Size=new Size(140,38);b.BackColor=Color.White;b.FlatStyle=FlatStyle.Flat;b.FlatAppearance.BorderColor=Color.FromArgb(209,220,236);b.Margin=new Padding(0,0,12,0);b.Click+=click;}
 void BuildCheck(){
  var row=new FlowLayoutPanel{Dock=DockStyle.Top,Height=48};
  row.Controls.Add(new Label{Text="구매할 메모리",AutoSize=true,Margin=new Padding(0,8,10,0)});
  // DropDownList blocks typing, so SelectedItem is always one of the listed entries.
  ramType.DropDownStyle=ramForm.DropDownStyle=ComboBoxStyle.DropDownList;ramType.Width=130;ramForm.Width=145;
  ramType.Items.AddRange(new object[]{"DDR3","DDR4","DDR5","LPDDR4","LPDDR5"});ramForm.Items.AddRange(new object[]{"DIMM","SO-DIMM"});
  // The defaults (DDR4, DIMM) are set before the handlers are attached, so building the panel
  // never calls Compare.
  ramType.SelectedIndex=1;ramForm.SelectedIndex=0;row.Controls.Add(ramType);row.Controls.Add(ramForm);
  ramType.SelectedIndexChanged+=(s,e)=>Compare();ramForm.SelectedIndexChanged+=(s,e)=>Compare();
  verdict.Dock=DockStyle.Top;verdict.Height=74;verdict.ForeColor=accent;
  var guide=new TextBox{Dock=DockStyle.Fill,Multiline=true,ReadOnly=true,ScrollBars=ScrollBars.Vertical,BorderStyle=BorderStyle.None,BackColor=BackColor,Text=Hardware.Checklist};
  // The row is added last, so it docks at the top above the verdict, and the guide fills the
  // remaining space.
  check.Controls.Add(guide);check.Controls.Add(verdict);check.Controls.Add(row);
 }
 async Task Scan(){
  // All three buttons are disabled during the scan. Afterwards refresh comes back, but save and
  // copy return only if a snapshot exists, so a failed rescan keeps the earlier snapshot usable.
  if(busy)return;busy=true;refresh.Enabled=save.Enabled=copy.Enabled=false;status.Text="PC 부품을 확인하고 있습니다. 잠시 기다려 주세요…";
  // The continuation after the await returns to the UI thread. The IsDisposed checks cover a
  // window closed mid-scan. The status line shows the scan time and, if any, the error count.
  try{var scanned=await Task.Run(()=>Hardware.Scan());if(IsDisposed)return;data=scanned;Render();status.Text="확인 완료 "+data.Time.ToString("HH:mm:ss")+" · "+(data.Errors.Count==0?"필요할 때만 조회합니다.":data.Errors.Count+"개 조회 안내 · 보고서에서 확인");}
  catch(Exception ex){if(!IsDisposed)status.Text="조회 실패: "+ex.Message;}
  finally{busy=false;if(!IsDisposed){refresh.Enabled=true;save.Enabled=copy.Enabled=(data!=null);}}
 }
 void Compare(){verdict.Text=data==null?"PC 정보를 먼저 확인해 주세요.":Hardware.Compare(data.RamTypes,data.RamForms,Convert.ToString(ramType.SelectedItem),Convert.ToString(ramForm.SelectedItem));}
 void Render(){
  // Only the purchase-check section shows the check panel, and the table is hidden while it shows.
  string section=Convert.ToString(nav.SelectedItem);title.Text=section;check.Visible=section=="구매 전 체크";rows.Visible=!check.Visible;
  hint.Text=section=="메모리"?"모듈별 DDR 규격·형태·설정 속도를 확인하세요. 속도는 펌웨어 보고값이며 실시간 클럭이 아닙니다.":section=="구매 전 체크"?"자동 확인된 정보로 기본 규격을 비교합니다. 제조사 지원 목록 확인까지 완료한 뒤 구매하세요.":"확인되지 않은 항목은 추측하지 않습니다. 긴 항목은 더블클릭하면 전체 내용을 볼 수 있습니다.";
  // Compare is rerun on every render, so the verdict follows the latest snapshot.
  Compare();
  // The summary section lists every row, while the other sections match Section exactly. Any value
  // containing Hardware.Unknown is tinted brown.
  rows.BeginUpdate();rows.Items.Clear();if(data!=null){foreach(var e in data.Rows.Where(x=>section=="전체 요약"||x.Section==section)){var item=new ListViewItem(new[]{e.Device,e.Field,e.Value,e.Source});if(e.Value.Contains(Hardware.Unknown))item.ForeColor=Color.FromArgb(160,94,30);rows.Items.Add(item);}}
  rows.EndUpdate();FitColumns();
 }
 /// <summary>
 /// The percentages add up to 100. For example, a client width of 1024 gives 1000, which splits
 /// into 220, 190, 360 and 230. The 600 floor keeps columns usable in narrow windows.
 /// </summary>
 void FitColumns(){if(rows.Columns.Count<4)return;int width=Math.Max(600,rows.ClientSize.Width-24);rows.Columns[0].Width=width*22/100;rows.Columns[1].Width=width*19/100;rows.Columns[2].Width=width*36/100;rows.Columns[3].Width=width*23/100;}
 /// <summary>
 /// The file name carries the current date and minute. The UTF-8 BOM (the `true` argument) lets
 /// editors detect the encoding of the Korean text.
 /// </summary>
 void SaveReport(){if(data==null)return;using(var d=new SaveFileDialog{Filter="텍스트 보고서 (*.txt)|*.txt",FileName="이노스마이첵_"+DateTime.Now.ToString("yyyyMMdd_HHmm")+".txt"})if(d.ShowDialog(this)==DialogResult.OK){try{File.WriteAllText(d.FileName,data.Report(),new UTF8Encoding(true));status.Text="보고서를 저장했습니다.";}catch(Exception ex){MessageBox.Show(this,ex.Message,"저장 실패");}}}
 /// <summary>
 /// Clipboard.SetText can throw while another process holds the clipboard, so the exception is
 /// shown as a retry message.
 /// </summary>
 void CopyReport(){if(data==null)return;try{Clipboard.SetText(data.Report());status.Text="정보가 복사되었습니다. Ctrl+V로 붙여넣으세요.";}catch{status.Text="클립보드 사용 중입니다. 잠시 후 다시 눌러주세요.";}}
 /// <summary>
 /// This marks a snapshot as present, enables the export buttons, renders, and saves a capture of
 /// the whole window to path.
 /// </summary>
 internal void TestRender(Snapshot value,string path){data=value;save.Enabled=copy.Enabled=true;Render();using(var bitmap=new Bitmap(Width,Height)){DrawToBitmap(bitmap,new Rectangle(0,0,Width,Height));bitmap.Save(path);}}
}}
