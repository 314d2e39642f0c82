/*
 * Drives the program through a Session backed by a local training server to check how uploaded
 * training results become reports. Results go in through TrainCollect.Report, which needs a
 * trainee selected with a numeric id. The tests then open the report form, generate a report for a
 * date range, and read the figures, history, conclusion and PNG export back off the screens and
 * the server's stored data. LogInWithResults must run before OpenCreate, since the form is reached
 * from the trainee row shown after login. The last test runs without the server and builds a
 * report from locally stored sessions through TrainingRecordStore and ReportManager.
 */
using System;
using System.IO;
using System.Linq;
using RalneNex;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>Uploaded training results and the reports the server builds from them.</summary>
    public class ReportTests
    {
        /// <summary>
        /// Formatted like the date inputs and the report's period line, so it compares directly
        /// with their text.
        /// </summary>
        static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

        /// <summary>Logs in with the trainee selected and uploads three results as the trainings do:
        /// two of 描图 (the second finished) and one finished 立体视.</summary>
        static void LogInWithResults(Session s)
        {
            // SelectTrainee adds trainee 7 to the server and selects id "7" before login, so every
            // upload below is stored under that id.
            s.SelectTrainee("李明");
            s.LogIn();
            // Arguments are category, subcategory, clicks, seconds, accuracy and completion, as
            // the later assertions show: 120 + 60 + 180 = 360 s gives the report's 6.0 minutes,
            // and the two calls with completion 1 are the two counted as finished.
            TrainCollect.Report("精细训练", "描图", 20, 120f, 0.5f, 0.6f);
            TrainCollect.Report("精细训练", "描图", 10, 60f, 0.9f, 1f);
            TrainCollect.Report("立体视", "", 0, 180f, 1f, 1f);
            // Gives the uploads time to reach the server before a report is asked for.
            s.Do("wait 0.1");
        }

        /// <summary>
        /// Opens the GameBtn view, waits for it, then opens the report form of the first trainee
        /// row, which holds the i_start and i_end inputs and the generate button.
        /// </summary>
        static void OpenCreate(Session s)
        {
            s.Do("click GameBtn");
            s.Do("wait 1");
            s.Do("click Row0/ReportBtn");
        }

        [Fact]
        public void UploadIsStoredForTheSelectedTraineeAndSkippedWithoutOne()
        {
            using (Session s = new Session(true))
            {
                // Logged in but with no trainee selected, the upload is dropped with a log line
                // and nothing reaches the server.
                s.LogIn();
                TrainCollect.Report("精细训练", "描图", 20, 120f, 0.5f, 0.6f);
                s.Do("wait 0.1");
                Assert.Empty(s.Server.Data.Records);
                Assert.Contains(s.Log, l => l.Contains("未选中受训者，跳过上报: 精细训练/描图"));

                // An id that is not a number is refused before any request, so the log is checked
                // without waiting.
                UserManager.SelectedUserId = "abc";
                TrainCollect.Report("精细训练", "描图", 20, 120f, 0.5f, 0.6f);
                Assert.Contains(s.Log, l => l.Contains("受训者 id 不是数字，跳过上报: abc"));

                s.SelectTrainee("李明");
                TrainCollect.Report("精细训练", "描图", 20, 120f, 0.5f, 0.6f);
                s.Do("wait 0.1");
                // Single proves the two refused uploads stored nothing; UsersSubId 7 is the
                // selected id "7" read as a number.
                TrainServer.CollectRecord r = Assert.Single(s.Server.Data.Records);
                Assert.Equal(7, r.UsersSubId);
                Assert.Equal("描图", r.TrainSubCategory);
                Assert.Equal(20, r.ClickCount);
                // Compared to three decimals because the 0.5f sent as a float is read back as a
                // double.
                Assert.Equal(0.5, r.AccuracyRate, 3);
                Assert.Contains(s.Log, l => l.Contains("上报成功: 精细训练/描图"));
            }
        }

        [Fact]
        public void GenerateChecksThePeriodAndOpensTheReportWithTheServersFigures()
        {
            using (Session s = new Session(true))
            {
                LogInWithResults(s);
                OpenCreate(s);
                // The default period is thirty days counting today, from today minus 29 up to
                // today; q7 narrows it to seven days, from today minus 6.
                Assert.Equal(DateTime.Today.AddDays(-29).ToString("yyyy-MM-dd"), s.Shown("i_start").GetComponent<UIInput>().value);
                Assert.Equal(Today, s.Shown("i_end").GetComponent<UIInput>().value);
                s.Do("click q7");
                Assert.Equal(DateTime.Today.AddDays(-6).ToString("yyyy-MM-dd"), s.Shown("i_start").GetComponent<UIInput>().value);

                // A slash-separated start fails the yyyy-MM-dd check; EnterBtn closes the message
                // so the next input can be typed.
                s.Do("type i_start 2026/1/1");
                s.Do("click generate");
                Assert.Equal("开始日期格式不正确，应为 yyyy-MM-dd", s.Text("MessageDlg/Label"));
                s.Do("click EnterBtn");
                // A start of tomorrow lies after the end of today, which is refused.
                s.Do("type i_start " + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
                s.Do("click generate");
                Assert.Equal("结束日期不能早于开始日期", s.Text("MessageDlg/Label"));
                s.Do("click EnterBtn");

                // q90 sets a ninety-day period starting today minus 89, which the report's period
                // line repeats.
                s.Do("click q90");
                s.Do("click generate");
                s.Do("wait 0.5");
                Assert.True(s.IsShown("UIRoot/SceneManage/UserManageView/ReportDetailView"));
                var texts = s.Texts("ReportDetailView");
                // Figures come from the server's three stored uploads: 2 of 3 have completion 1,
                // giving 66.7 %, and the seconds sum to 360, shown as 6.0 minutes.
                Assert.Contains("3 次", texts);                       // 总训练次数
                Assert.Contains("2 次", texts);                       // 已完成次数 (completion 1)
                Assert.Contains("6.0 分钟", texts);                   // 360 s
                Assert.Contains("66.7 %", texts);                     // 2 of 3 finished
                Assert.Contains("训练周期：" + DateTime.Today.AddDays(-89).ToString("yyyy-MM-dd") + " ~ " + Today, texts);
            }
        }

        [Fact]
        public void ReportPageShowsTheTraineeTheDetailRowsAndTheCharts()
        {
            using (Session s = new Session(true))
            {
                LogInWithResults(s);
                OpenCreate(s);
                s.Do("click generate");
                s.Do("wait 0.5");
                var texts = s.Texts("ReportDetailView");
                Assert.Contains("李明", texts);
                // The birth date that SelectTrainee stored for the trainee.
                Assert.Contains("2015-03-02", texts);
                Assert.Contains("精细训练/描图", texts);
                Assert.Contains("50.0%", texts);                      // first 描图 accuracy
                // From the second 描图 upload: 60 s over 10 clicks gives 6.00 s per click.
                Assert.Contains("6.00 秒", texts);                    // 60 s over 10 clicks
                Assert.Contains("提升", texts);
                Assert.Contains("需巩固", texts);

                // One ChartHoverTip per chart; the duration chart is the second, and its axis
                // labels include the 7.2 top of the scale.
                ChartHoverTip[] charts = s.Shown("ReportDetailView").GetComponentsInChildren<ChartHoverTip>();
                Assert.Equal(3, charts.Length);
                // 训练时长: 6 分钟 in one day, bars scaled to 1.2 × that
                Assert.Contains("7.2", charts[1].transform.parent.GetComponentsInChildren<UILabel>().Select(l => l.text));
                // Each chart's texture must hold at least one pixel more than half opaque, so
                // something was drawn on it.
                foreach (ChartHoverTip chart in charts)
                {
                    Texture2D tex = (Texture2D)chart.GetComponent<UITexture>().mainTexture;
                    Assert.Contains(tex.GetPixels(), p => p.a > 0.5f);
                }
            }
        }

        [Fact]
        public void HistoryListsTheReportsAndOpensOne()
        {
            using (Session s = new Session(true))
            {
                LogInWithResults(s);
                s.Do("click GameBtn");
                s.Do("wait 1");
                s.Do("click Row0/HistoryBtn");
                s.Do("wait 0.5");
                // No report exists yet, so the history shows its empty text.
                Assert.Equal("暂无历史报告", s.Text("ReportHistoryView/Screen/Empty"));
                s.Do("click ReportHistoryView/Screen/BackBtn");
                s.Do("wait 0.5");

                // Coming back from the history, the report form opens without a wait, unlike the
                // first visit from GameBtn.
                s.Do("click Row0/ReportBtn");
                s.Do("click generate");
                s.Do("wait 0.5");
                // The number the server gave the generated report, expected in the first history
                // row and on the reopened page.
                string reportNo = s.Server.Data.Reports[0].ReportNo;
                s.Do("click ReportDetailView/Screen/BackBtn");
                s.Do("wait 0.5");
                s.Do("click Row0/HistoryBtn");
                s.Do("wait 0.5");
                Assert.Equal(reportNo, s.Text("ReportRow0/v1"));
                s.Do("click ReportRow0/view");
                s.Do("wait 0.5");
                Assert.Contains("报告编号：" + reportNo, s.Texts("ReportDetailView"));

                // With the server stopped, loading the history fails and the empty text carries
                // the network failure.
                s.Server.Dispose();
                s.Do("click ReportDetailView/Screen/BackBtn");
                s.Do("click ReportHistoryView/Screen/BackBtn");
                s.Do("wait 0.5");
                s.Do("click Row0/HistoryBtn");
                s.Do("wait 0.5");
                Assert.Equal("加载失败：连接网络失败", s.Text("ReportHistoryView/Screen/Empty"));
            }
        }

        [Fact]
        public void ConclusionRefusesEmptyOrUnchangedTextAndASavedOneComesBack()
        {
            using (Session s = new Session(true))
            {
                LogInWithResults(s);
                OpenCreate(s);
                s.Do("click generate");
                s.Do("wait 0.5");
                // The save button lies below the visible part of the page until ReportScroll is
                // dragged up by 800.
                Assert.False(s.IsShown("@保存结论"));
                s.Do("drag ReportScroll/Drag 0 800");
                // Saving with the field still empty is refused with a message.
                s.Do("click \"@保存结论\"");
                Assert.Equal("请先填写训练结论与后续建议", s.Text("MessageDlg/Label"));
                s.Do("click EnterBtn");
                // An @ path names an object by its shown text, here the input's prompt.
                s.Do("type @请填写训练结论与后续建议 坚持训练，两周后复查。");
                s.Do("click \"@保存结论\"");
                s.Do("wait 0.1");
                Assert.Equal("训练结论已保存", s.Text("MessageDlg/Label"));
                s.Do("click EnterBtn");
                // Saving the same text a second time is refused as unchanged.
                s.Do("click \"@保存结论\"");
                Assert.Equal("内容未修改，无需保存", s.Text("MessageDlg/Label"));
                s.Do("click EnterBtn");

                // Reopening the report from the history brings the saved conclusion back from the
                // server.
                s.Do("click ReportDetailView/Screen/BackBtn");
                s.Do("wait 0.5");
                s.Do("click Row0/HistoryBtn");
                s.Do("wait 0.5");
                s.Do("click ReportRow0/view");
                s.Do("wait 0.5");
                s.Do("drag ReportScroll/Drag 0 800");
                Assert.Contains("坚持训练，两周后复查。", s.Texts("ReportDetailView"));
            }
        }

        [Fact]
        public void ExportPicksAFolderAndWritesTheReportPngThere()
        {
            using (Session s = new Session(true))
            {
                string folder = Path.Combine(s.DataPath, "exports");
                Directory.CreateDirectory(folder);
                // The stored export folder decides where the folder picker starts.
                PlayerPrefs.SetString("bratetor_report_export_dir", s.DataPath);
                LogInWithResults(s);
                OpenCreate(s);
                s.Do("click generate");
                s.Do("wait 0.5");
                s.Do("click ExportBtn");
                Assert.Equal(s.DataPath, s.Text("FolderPicker/path"));
                // @exports enters the subfolder, up returns to its parent, and ok exports into the
                // folder shown at that moment.
                s.Do("click @exports");
                Assert.Equal(folder, s.Text("FolderPicker/path"));
                s.Do("click FolderPicker/up");
                Assert.Equal(s.DataPath, s.Text("FolderPicker/path"));
                s.Do("click @exports");
                s.Do("click FolderPicker/ok");
                s.Do("wait 0.1");

                // Exactly one PNG lands in the chosen folder, named 训练报告_ followed by the report
                // number and another _; its first four bytes are the PNG signature.
                string png = Assert.Single(Directory.GetFiles(folder, "*.png"));
                Assert.StartsWith("训练报告_" + s.Server.Data.Reports[0].ReportNo + "_", Path.GetFileName(png));
                byte[] bytes = File.ReadAllBytes(png);
                Assert.Equal(new byte[] { 137, 80, 78, 71 }, bytes.Take(4).ToArray());
                Assert.StartsWith("报告图片已保存到：", s.Text("MessageDlg/Label"));
                // The chosen folder replaces the stored one, and the report page stays open
                // afterwards.
                Assert.Equal(folder, PlayerPrefs.GetString("bratetor_report_export_dir"));
                Assert.True(s.IsShown("ReportDetailView/Screen/HeaderTitle"));
            }
        }

        [Fact]
        public void LocalReportsSumUpTheStoredSessionsOfThePeriod()
        {
            // No server here: sessions and reports are kept in JSON files in the data folder.
            using (Session s = new Session())
            {
                // files it can't read are kept beside, not saved over
                string sessions = Path.Combine(s.DataPath, "ralnenex_sessions.json"), reports = Path.Combine(s.DataPath, "bratetor_reports.json");
                // Unreadable JSON; the first write moves it aside to a .bak file instead of
                // writing over it.
                File.WriteAllText(sessions, "{\"items\":[{");
                File.WriteAllText(reports, "{\"items\":[{");
                TrainUser user = new TrainUser { id = "9", name = "赵六" };
                DateTime day = new DateTime(2026, 3, 2);
                // The arguments after the date include the session count, the finished count and
                // the minutes, as the totals below show.
                TrainingRecordStore.AddSession("9", "描图", day, 2, 1, 10f, 80f, 500f, 50f);
                Assert.Equal("{\"items\":[{", File.ReadAllText(sessions + ".bak"));
                TrainingRecordStore.AddSession("9", "描图", day.AddDays(1), 1, 1, 20f, 90f, 400f, 100f);
                TrainingRecordStore.AddSession("9", "描图", day.AddDays(30), 5, 5, 60f, 90f, 400f, 100f);

                // The seven-day period covers only the first two sessions, since the third falls
                // 30 days later: 2 + 1 = 3 sessions, 1 + 1 = 2 finished, 10 + 20 = 30 minutes.
                TrainReport r = ReportManager.Generate(user, day, day.AddDays(6));
                Assert.Equal(3, r.totalCount);
                Assert.Equal(2, r.finishedCount);
                Assert.Equal(30f, r.totalMinutes, 2);
                Assert.Equal("赵六", r.userName);
                // Get returns the same object Generate made, and QueryByUser lists it under the
                // user id; once Remove runs, Get returns null.
                Assert.Same(r, ReportManager.Get(r.reportNo));
                Assert.Equal("{\"items\":[{", File.ReadAllText(reports + ".bak"));
                Assert.Contains(r, ReportManager.QueryByUser("9"));
                ReportManager.Remove(r.reportNo);
                Assert.Null(ReportManager.Get(r.reportNo));
            }
        }
    }
}
