// Stand-in for the training server: the endpoints (login, trainees, password, training results, reports). Each one
// checks its fields, changes the store and fills the reply; a business error is thrown as Code 110.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;

namespace TrainServer
{
    public sealed partial class Server
    {
        static ApiError Bad(string message) { return new ApiError(110, message); }

        static int Uid(Account a) { return int.Parse(a.Userid, Inv); }

        static int NextId<T>(List<T> list, Func<T, int> id) { return list.Count == 0 ? 1 : list.Max(id) + 1; }

        static bool Day(string s, out DateTime d)
        {
            return DateTime.TryParseExact(s, "yyyy-MM-dd", Inv, DateTimeStyles.None, out d);
        }

        static bool Num(string s, out double v)
        {
            return double.TryParse(s, NumberStyles.Float, Inv, out v) && double.IsFinite(v);
        }

        /// <summary>The calling account's visible trainee with the id in the text, or a 110 error.</summary>
        Trainee Own(Account a, string idText, string notFound)
        {
            int id;
            int uid = Uid(a);
            Trainee t = int.TryParse(idText, NumberStyles.Integer, Inv, out id)
                ? Data.Trainees.Find(x => x.Id == id && x.Creator == uid && x.Status == 1) : null;
            if (t == null) throw Bad(notFound);
            return t;
        }

        // ---------- sign-in ----------

        void Login(Dictionary<string, string> form, Dictionary<string, object> reply)
        {
            string name = F(form, "loginname");
            Account a = Data.Accounts.Find(x => x.Loginname == name);
            if (a == null || !HexEquals(a.Password, F(form, "password"))) throw Bad("账号或密码错误");
            if (a.Invalid) throw Bad("账号已停用");
            a.Authtoken = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
            a.LastRandomstring = null;
            reply["Userid"] = a.Userid;
            reply["Authtoken"] = a.Authtoken;
            reply["Nicename"] = a.Nicename;
            reply["MenuPermissions"] = a.MenuPermissions ?? "";
            reply["About"] = a.About;
            reply["ErrorPermissionsNotice"] = a.ErrorPermissionsNotice;
        }

        void EditPassword(Account a, Dictionary<string, string> form, Dictionary<string, object> reply)
        {
            if (!HexEquals(a.Password, Md5(F(form, "oldpassword")))) throw Bad("旧密码错误");
            string newPassword = F(form, "newpassword");
            if (newPassword == "") throw Bad("新密码不能为空");
            a.Password = Md5(newPassword);
        }

        // ---------- trainees ----------

        void SubuserList(Account a, Dictionary<string, string> form, Dictionary<string, object> reply)
        {
            int uid = Uid(a);
            string name = F(form, "name").Trim();
            reply["List"] = Data.Trainees.FindAll(t => t.Creator == uid && t.Status == 1 && t.Name.Contains(name));
        }

        /// <summary>Reads and checks the 7 editable fields.</summary>
        static Trainee ReadTrainee(Dictionary<string, string> form)
        {
            DateTime birth;
            Trainee t = new Trainee
            {
                Name = F(form, "name").Trim(),
                Sex = F(form, "sex"),
                BirthDate = F(form, "birth_date"),
                Phone = F(form, "phone"),
                Occupation = F(form, "occupation"),
                EyeMedicalHistory = F(form, "eye_medical_history"),
                Remark = F(form, "remark")
            };
            if (t.Name == "") throw Bad("姓名不能为空");
            if (t.Sex != "男" && t.Sex != "女") throw Bad("性别有误");
            if (!Day(t.BirthDate, out birth)) throw Bad("出生日期有误");
            return t;
        }

        void SubuserAdd(Account a, Dictionary<string, string> form, Dictionary<string, object> reply)
        {
            Trainee t = ReadTrainee(form);
            t.Id = NextId(Data.Trainees, x => x.Id);
            t.Creator = Uid(a);
            t.Createtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Inv);
            Data.Trainees.Add(t);
            reply["Id"] = t.Id;
        }

        void SubuserEdit(Account a, Dictionary<string, string> form, Dictionary<string, object> reply)
        {
            Trainee t = Own(a, F(form, "id"), "用户不存在");
            Trainee n = ReadTrainee(form);
            t.Name = n.Name;
            t.Sex = n.Sex;
            t.BirthDate = n.BirthDate;
            t.Phone = n.Phone;
            t.Occupation = n.Occupation;
            t.EyeMedicalHistory = n.EyeMedicalHistory;
            t.Remark = n.Remark;
        }

        void SubuserDelete(Account a, Dictionary<string, string> form, Dictionary<string, object> reply)
        {
            Own(a, F(form, "id"), "用户不存在").Status = 0;
        }

        // ---------- training results and reports ----------

        void CollectAdd(Account a, Dictionary<string, string> form, Dictionary<string, object> reply)
        {
            Trainee t = Own(a, F(form, "users_sub_id"), "受训者不存在");
            int clicks;
            double seconds, accuracy, completion;
            if (!int.TryParse(F(form, "click_count"), NumberStyles.Integer, Inv, out clicks) || clicks < 0
                || !Num(F(form, "total_duration_sec"), out seconds) || !Num(F(form, "accuracy_rate"), out accuracy)
                || !Num(F(form, "completion_rate"), out completion))
                throw Bad("训练数据有误");
            DateTime now = DateTime.Now;
            Data.Records.Add(new CollectRecord
            {
                Id = NextId(Data.Records, x => x.Id),
                UsersSubId = t.Id,
                TrainCategory = F(form, "train_category"),
                TrainSubCategory = F(form, "train_sub_category"),
                ClickCount = clicks,
                TotalDurationSec = seconds,
                AccuracyRate = accuracy,
                CompletionRate = completion,
                Date = now.ToString("yyyy-MM-dd", Inv),
                Time = now.ToString("HH:mm:ss", Inv)
            });
        }

        void ReportAdd(Account a, Dictionary<string, string> form, Dictionary<string, object> reply)
        {
            Trainee t = Own(a, F(form, "users_sub_id"), "受训者不存在");
            DateTime start, end;
            if (!Day(F(form, "period_start_date"), out start) || !Day(F(form, "period_end_date"), out end) || start > end)
                throw Bad("统计周期有误");
            string from = start.ToString("yyyy-MM-dd", Inv), to = end.ToString("yyyy-MM-dd", Inv);
            List<CollectRecord> records = Data.Records.FindAll(r => r.UsersSubId == t.Id
                && string.CompareOrdinal(r.Date, from) >= 0 && string.CompareOrdinal(r.Date, to) <= 0);

            Report report = ReportMaths.Build(t, records, start, end);
            DateTime now = DateTime.Now;
            string prefix = "BRATETOR" + now.ToString("yyyyMMdd", Inv);
            report.Id = NextId(Data.Reports, x => x.Id);
            report.UsersSubId = t.Id;
            report.Createtime = now.ToString("yyyy-MM-dd HH:mm:ss", Inv);
            report.GenerateDate = now.ToString("yyyy-MM-dd", Inv);
            report.ReportNo = prefix + (Data.Reports.Count(x => x.ReportNo.StartsWith(prefix, StringComparison.Ordinal)) + 1).ToString("D3", Inv);
            Data.Reports.Add(report);
            reply["Report"] = report;
        }

        /// <summary>A report of one of the calling account's trainees, or a 110 error.</summary>
        Report OwnReport(Account a, string reportNo)
        {
            int uid = Uid(a);
            Report r = Data.Reports.Find(x => x.ReportNo == reportNo
                && Data.Trainees.Exists(t => t.Id == x.UsersSubId && t.Creator == uid && t.Status == 1));
            if (r == null) throw Bad("报告不存在");
            return r;
        }

        void ReportGet(Account a, Dictionary<string, string> form, Dictionary<string, object> reply)
        {
            reply["Report"] = OwnReport(a, F(form, "report_no"));
        }

        void ReportEdit(Account a, Dictionary<string, string> form, Dictionary<string, object> reply)
        {
            Report r = OwnReport(a, F(form, "report_no"));
            r.TrainConclusionSuggest = F(form, "train_conclusion_suggest");
            reply["Report"] = r;
        }

        void ReportList(Account a, Dictionary<string, string> form, Dictionary<string, object> reply)
        {
            Trainee t = Own(a, F(form, "users_sub_id"), "受训者不存在");
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            foreach (Report r in Data.Reports.Where(x => x.UsersSubId == t.Id).OrderByDescending(x => x.Id))
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                item["Id"] = r.Id;
                item["ReportNo"] = r.ReportNo;
                item["PeriodStartDate"] = r.PeriodStartDate;
                item["PeriodEndDate"] = r.PeriodEndDate;
                item["GenerateDate"] = r.GenerateDate;
                item["UsersSubId"] = r.UsersSubId;
                item["Createtime"] = r.Createtime;
                list.Add(item);
            }
            reply["List"] = list;
        }
    }
}
