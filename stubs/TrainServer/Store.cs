// Stand-in for the training server: the stored data (accounts, trainees, uploaded results, reports) and its JSON file.
// Field names of Trainee, Report and DetailRow are the ones the client reads, so they are sent as they are.
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TrainServer
{
    public sealed class Account
    {
        public string Loginname;
        public string Password;              // md5 of the plain password
        public string Userid;
        public string Nicename;
        [JsonIgnore] public string MenuPermissions = "";   // the purchase check: set by Server.Grant only, never kept in the file
        public string About;
        public string ErrorPermissionsNotice;
        public bool Invalid;                 // set by Server.Invalidate: login and the account check fail
        public string Authtoken;             // issued at the latest login; null = never logged in
        public string LastRandomstring;      // the last accepted randomstring of a signed call
    }

    public sealed class Trainee
    {
        public int Id;
        public string Name;
        public string Sex;
        public string BirthDate;
        public string Phone;
        public string Occupation;
        public string EyeMedicalHistory;
        public string Remark;
        public int Status = 1;               // 1 = visible, 0 = deleted
        public int Creator;                  // the account's Userid
        public string Createtime;
    }

    public sealed class CollectRecord
    {
        public int Id;
        public int UsersSubId;
        public string TrainCategory;
        public string TrainSubCategory;
        public int ClickCount;
        public double TotalDurationSec;
        public double AccuracyRate;          // 0..1
        public double CompletionRate;        // 0..1
        public string Date;                  // yyyy-MM-dd
        public string Time;                  // HH:mm:ss
    }

    public sealed class DetailRow
    {
        public string TrainCategory;
        public string TrainDate;
        public int SeqNo;
        public float AccuracyRate;           // percent
        public float AvgReactionSec;
        public float TotalDurationSec;
        public float CompletionRate;         // percent
        public string Trend;
    }

    public sealed class Report
    {
        public int Id;
        public int UsersSubId;
        public string Createtime;
        public string ReportNo;
        public string GenerateDate;
        public string PeriodStartDate;
        public string PeriodEndDate;
        public string TrainConclusionSuggest = "";
        public string Name;
        public string Occupation;
        public string Sex;
        public string EyeMedicalHistory;
        public string BirthDate;
        public string Phone;
        public string Remark;
        public int TotalTrainCount;
        public int FinishedCount;
        public float TotalDurationMin;
        public float AvgDailyDurationMin;
        public float OverallCompletionRate;  // percent
        public List<DetailRow> DetailList = new List<DetailRow>();
    }

    public sealed class Store
    {
        public List<Account> Accounts = new List<Account>();
        public List<Trainee> Trainees = new List<Trainee>();
        public List<CollectRecord> Records = new List<CollectRecord>();
        public List<Report> Reports = new List<Report>();

        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        internal static Store Load(string file)
        {
            if (File.Exists(file))
                return JsonSerializer.Deserialize<Store>(File.ReadAllText(file), Json);
            Store s = new Store();
            s.Accounts.Add(new Account
            {
                Loginname = "doctor",
                Password = Server.Md5("Train@2026"),
                Userid = "1001",
                Nicename = "张医生",
                About = "视觉训练系统：面向弱视、斜视及双眼视功能异常的训练与评估平台，由视觉训练中心提供技术支持。",
                ErrorPermissionsNotice = "您的账号未开通该训练模块，请联系管理员"
            });
            s.Save(file);
            return s;
        }

        internal void Save(string file)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(dir);
            string tmp = file + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(this, Json));
            File.Move(tmp, file, true);
        }
    }
}
