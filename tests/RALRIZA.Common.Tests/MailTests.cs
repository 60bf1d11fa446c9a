/*
 * Tests the StaticMethods mail helpers against a local SMTP fixture that stores each accepted
 * message as a file under its folder's mail/new directory. Settings come in as a one-row DataTable
 * and GetMailParameters turns them into MailParamters. These are passed to SendMail or
 * SendMail_bk, and each delivery is found by its Subject header. The constructor resets the shared
 * configuration to empty settings, so a disabling key from one test does not carry into the next.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using RALRIZA.BrimeNex.Priority.Common;
using RALRIZA.BrimeNex.Priority.Entities.Entities;
using Xunit;

namespace RALRIZA.Common.Tests
{
    /// <summary>
    /// IClassFixture gives one SmtpServer to all tests in this class.
    /// </summary>
    [Collection("Shared")]
    public class MailTests : IClassFixture<SmtpServer>
    {
        private readonly SmtpServer _server;

        public MailTests(SmtpServer server)
        {
            _server = server;
            SharedConfig.Set("");
        }

        /// <summary>
        /// Every column is a string column; missing values are given as DBNull, and MailCc is
        /// always DBNull here.
        /// </summary>
        private static DataTable Settings(object smtp, object port, object timeout, object user, object password)
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "MailFrom", "MailTo", "MailCc", "SMTP", "SMTPPort", "SMTPTimeout", "SendUserName", "SendPassword" })
                table.Columns.Add(column, typeof(string));
            table.Rows.Add("sender@example.test", "to@example.test", DBNull.Value, smtp, port, timeout, user, password);
            return table;
        }

        private MailParamters ServerSettings(object user, object password)
        {
            // The port goes inside the SMTP value and SMTPPort is DBNull; a timeout of "10"
            // becomes 10000 ms, by the same rule that turns "20" into 20000.
            return StaticMethods.GetMailParameters(Settings("127.0.0.1:" + _server.Port, DBNull.Value, "10", user, password));
        }

        /// <summary>The stored message with this subject, or null.</summary>
        private string Received(string subject)
        {
            // The Subject header must be followed by LF or CR, so a subject that only begins with
            // the wanted text is not matched.
            string folder = Path.Combine(_server.Folder, "mail", "new");
            if (!Directory.Exists(folder))
                return null;
            return Directory.GetFiles(folder).Select(File.ReadAllText).FirstOrDefault(m => m.Contains("Subject: " + subject + "\n") || m.Contains("Subject: " + subject + "\r"));
        }

        [Fact]
        public void GetMailParametersReadsTheFirstRow()
        {
            // "smtp.host:587" with SMTPPort "99" gives port 587, so a port in the SMTP value wins
            // over the column; "20" becomes 20000 ms.
            MailParamters p = StaticMethods.GetMailParameters(Settings("smtp.host:587", "99", "20", DBNull.Value, DBNull.Value));
            Assert.Equal("smtp.host", p.SmtpServer);
            Assert.Equal(587, p.Port);
            Assert.Equal(20000, p.SmtpTimeout);
            Assert.Equal("sender@example.test", p.MailFrom);
            // DBNull for MailCc and for the user name both come back as empty strings.
            Assert.Equal("", p.MailCC);
            Assert.Equal("", p.SendUserName);

            p = StaticMethods.GetMailParameters(Settings("smtp.host", "2525", "5000", "user", "pw"));
            Assert.Equal(2525, p.Port);
            // "5000" is already large and stays 5000, while "20" above was multiplied by 1000.
            Assert.Equal(5000, p.SmtpTimeout);
            Assert.Equal("pw", p.SendPassword);

            p = StaticMethods.GetMailParameters(Settings("smtp.host", "none", DBNull.Value, "user", "pw"));
            // A port that is not a number falls back to 25, and a DBNull timeout becomes 15000.
            Assert.Equal(25, p.Port);
            Assert.Equal(15000, p.SmtpTimeout);

            // A null table still gives parameters: port 25 and no server.
            p = StaticMethods.GetMailParameters(null);
            Assert.Equal(25, p.Port);
            Assert.Null(p.SmtpServer);
        }

        [Fact]
        public void SendMailDeliversToAndCcWithAttachment()
        {
            MailParamters p = ServerSettings("user", "secret");
            // Recipients are split on ';' and '|', and the middle entry is not a valid address.
            p.MailTo = "one@example.test;not an address|two@example.test";
            p.MailCC = "copy@example.test";
            string attachment = Path.Combine(_server.Folder, "report.txt");
            File.WriteAllText(attachment, "report body");
            string error = "";

            // The empty attachment path is skipped without making the send fail.
            Assert.True(StaticMethods.SendMail("Core send", "Hello", p, new[] { attachment, "" }, ref error));

            // The bad address is reported in brackets in the error text, and the valid recipients
            // are still sent to.
            Assert.Contains("[not an address]", error);
            string message = Received("Core send");
            Assert.NotNull(message);
            // X-RcptTo lists the To recipients first, then the Cc one.
            Assert.Contains("X-RcptTo: one@example.test, two@example.test, copy@example.test", message);
            Assert.Contains("report.txt", message);
            // The attachment body is checked in its Base64 form, as it appears in the stored
            // message.
            Assert.Contains(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("report body")), message);
        }

        [Fact]
        public void SendMailBkDeliversWithoutCredentials()
        {
            MailParamters p = ServerSettings(DBNull.Value, DBNull.Value);
            string error = "";

            // No credentials and no attachments; the error text is shown as the assertion message
            // if this fails.
            Assert.True(StaticMethods.SendMail_bk("Older send", "Hello", p, null, ref error, true), error);

            Assert.Contains("X-RcptTo: to@example.test", Received("Older send"));
        }

        [Fact]
        public void DisableRegularSendMailStopsOrRedirects()
        {
            MailParamters p = ServerSettings("user", "secret");
            string error = "";

            // "True" here and "true" below are both read as on.
            SharedConfig.Set("<add key=\"DisableRegularSendMail\" value=\"True\" />");
            Assert.False(StaticMethods.SendMail("Disabled send", "Hello", p, ref error));
            // Both methods refuse to send with the same error text, and no message is stored.
            Assert.Equal("Disabled from app.config", error);
            Assert.False(StaticMethods.SendMail_bk("Disabled send", "Hello", p, null, ref error, true));
            Assert.Equal("Disabled from app.config", error);
            Assert.Null(Received("Disabled send"));

            SharedConfig.Set("<add key=\"DisableRegularSendMail\" value=\"true\" /><add key=\"ForceSendMainTo\" value=\"debug@example.test\" />"
                + "<add key=\"SynchronSendMail\" value=\"TRUE\" />");
            Assert.True(StaticMethods.SendMail("Forced send", "Hello", p, ref error), error);
            // With ForceSendMainTo set, the debug address is the only recipient, since the header
            // line ends right after it once CR is removed.
            Assert.Contains("X-RcptTo: debug@example.test\n", Received("Forced send").Replace("\r", ""));
        }
    }
}
