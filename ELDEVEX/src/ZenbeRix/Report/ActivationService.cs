/*
 * Checks a trial license. A fixed table of keys and end dates is loaded into a dictionary. The key
 * is then checked against that table, and a given date against the configured key's end date.
 * GetTrialDate takes the trial start from the creation time of a marker file in the working
 * directory, creating the file first if needed. LoadTrialFromConfig must run before the checks, or
 * the table is empty.
 */
using NLog;
using PelraTra.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenbeRix.Report
{
    public class ActivationService : IActivationService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private DateTime StartTrialDate { get; set; }
        private Dictionary<string, DateTime> TrialDays { get; } = new Dictionary<string, DateTime>();

        private DateTime GetEndTrialDate(string trialKey)
        {
            // The dictionary indexer throws KeyNotFoundException when the key is absent, including
            // before LoadTrialFromConfig has run.
            return TrialDays[trialKey];
        }

        public bool IsValidTrialkey(string trialKey)
        {
            return TrialDays.Any(c => c.Key == trialKey);
        }

        public bool IsExpired(DateTime currentDate)
        {
            // The end date itself counts as expired, because the test is >=.
            return currentDate >= GetEndTrialDate(ELDEVEXMainConfig.CONFIG_TRIALKEY);
        }

        public void LoadTrialFromConfig()
        {
            // Dictionary.Add throws ArgumentException on a duplicate key, so a second call to this
            // method throws.
            TrialDays.Add("FEYREZT3AC", new DateTime(2020, 4, 1));
            TrialDays.Add("76YREZT330", new DateTime(2021, 4, 1));
            TrialDays.Add("TGFG7FPU60", new DateTime(2021, 5, 1));
            TrialDays.Add("57P95JH890", new DateTime(2021, 6, 1));
            TrialDays.Add("9JHX525120", new DateTime(2021, 9, 1));
            TrialDays.Add("EHEH25Y180", new DateTime(2022, 1, 1));
            TrialDays.Add("JFQ9E8N360", new DateTime(2022, 4, 1));

            StartTrialDate = ELDEVEXMainConfig.CONFIG_TRIALDATE;

        }


        public string CurrentInstallationFile { get; set; }

        public void CreateInstallationFile()
        {
            string trialFile = Path.Combine(Directory.GetCurrentDirectory(), "ger.pwci");
            if (!File.Exists(trialFile))
                File.WriteAllText(trialFile, "");
        }

        public DateTime GetTrialDate()
        {
            // If the marker file is missing, it is created first, so the first call returns
            // roughly the current time.
            if (!File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "ger.pwci"))) CreateInstallationFile();
            return new FileInfo(Path.Combine(Directory.GetCurrentDirectory(), "ger.pwci")).CreationTime;
        }
    }
}
