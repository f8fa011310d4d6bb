/*
 * Tests the integrity check of the operator program against the real files in the program's
 * folder. One test runs the form's private method t1_Tick directly and expects a new NotBroken
 * ED997 file in the FS1 point's folder. Another spoils each checked file in turn by appending a
 * character, expects the matching event code and message, and restores the file afterwards. The
 * last turns off sending on every point, expects the send to fail, and expects the field t1 to end
 * up with a 180000 ms interval.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using uarm.Cfg;
using uarm.Gate;
using Xunit;

namespace uarm.Oper.Tests
{
    public class IntegrityCheckerTests
    {
        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;

        private static void Tick(OperForm form)
        {
            // Calls the private method t1_Tick through reflection, with the form as sender and
            // empty event args, so a test runs it at once instead of waiting for it.
            typeof(OperForm).GetMethod("t1_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
        }

        [Fact]
        public void IntactRunSendsNotBrokenEd997()
        {
            using (var form = OperFormTests.ShowForm())
            {
                string sndDir = Path.Combine(BaseDir, "FS1");
                // The files already in the folder are listed first, or an empty list if the folder
                // does not exist yet, so that Single below finds exactly the one file this call
                // adds.
                var before = Directory.Exists(sndDir) ? Directory.GetFiles(sndDir) : new string[0];
                Tick(form);
                string ed = Directory.GetFiles(sndDir).Except(before).Single();
                Assert.Equal("NotBroken", XDocument.Load(ed).Root.Attribute("EventCode").Value);
                var t1 = OperFormTests.Member<Timer>(form, "t1");
                Assert.True(t1.Enabled);
                // 3600000 ms is one hour, the interval expected after an intact run.
                Assert.Equal(3600000, t1.Interval);
                form.Close();
            }
        }

        [Theory]
        [InlineData(Ed997Enveloper.EventCode.Users, "Users.txt", "пользователей")]
        [InlineData(Ed997Enveloper.EventCode.Config, "UarmCfg.xml", "конфигурации")]
        [InlineData(Ed997Enveloper.EventCode.Journal, "Logs", ".log")]
        [InlineData(Ed997Enveloper.EventCode.PO, "uarm.Oper.exe", "uarm.Oper.exe")]
        public void ChangedPartGivesItsCode(Ed997Enveloper.EventCode code, string part, string named)
        {
            var checker = new IntegrityChecker();
            Assert.True(checker.checkCommonIntegrity().Successfully);
            // The Journal row has no single file, so it spoils the first .log file in the Logs
            // folder.
            string file = part == "Logs" ? Directory.GetFiles(Path.Combine(BaseDir, part), "*.log").First() : Path.Combine(BaseDir, part);
            long length = new FileInfo(file).Length;
            string hash = file + ".sha256";
            // Any line logged while the file is spoiled changes the hash kept in the .sha256 file
            // beside it, so that hash is saved here to be written back; it is null when no such
            // file exists, and then nothing is restored.
            byte[] storedHash = File.Exists(hash) ? File.ReadAllBytes(hash) : null;
            File.AppendAllText(file, "x");
            try
            {
                var result = checker.checkCommonIntegrity();
                Assert.Equal(code, result.EventCode);
                Assert.Contains(named, result.Message);
            }
            finally
            {
                // Cutting the file back to its old length removes the appended "x", even when an
                // assertion above has failed.
                using (var stream = new FileStream(file, FileMode.Open))
                    stream.SetLength(length);
                if (storedHash != null) File.WriteAllBytes(hash, storedHash);
            }
            // The same checker must report intact again once the file is restored.
            Assert.True(checker.checkCommonIntegrity().Successfully);
        }

        [Fact]
        public void NoSendingPointThrowsAndRetriesInThreeMinutes()
        {
            using (var form = OperFormTests.ShowForm())
            {
                // GatePrmList returns the same cached objects each time, so turning off SndActive
                // here is seen by the code under test; the finally block turns it back on.
                var sendingPoints = UarmCfg.GatePrmList().Where(point => point.pointInterface.SndActive).ToList();
                sendingPoints.ForEach(point => point.pointInterface.SndActive = false);
                try
                {
                    var error = Assert.Throws<IntegrityCheckerException>(() => new IntegrityChecker().sendEd997(new IntegrityCheckingResult(Ed997Enveloper.EventCode.NotBroken)));
                    // The exception is expected to wrap another IntegrityCheckerException.
                    Assert.IsType<IntegrityCheckerException>(error.InnerException);
                    Tick(form);
                    var t1 = OperFormTests.Member<Timer>(form, "t1");
                    Assert.True(t1.Enabled);
                    // 180000 ms is three minutes, shorter than the hour expected after a
                    // successful send.
                    Assert.Equal(180000, t1.Interval);
                }
                finally
                {
                    sendingPoints.ForEach(point => point.pointInterface.SndActive = true);
                }
                form.Close();
            }
        }
    }
}
