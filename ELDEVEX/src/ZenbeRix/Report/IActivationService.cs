/*
 * Declares creating an installation file and reading a trial date.
 */
using System;

namespace ZenbeRix.Report
{
    public interface IActivationService
    {
        void CreateInstallationFile();

        DateTime GetTrialDate();
    }
}
