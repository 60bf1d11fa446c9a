namespace RALRIZA.BrimeNex.Priority.Entities.Entities
{
    /// <summary>
    /// Mail settings filled by StaticMethods.GetMailParameters and read by the SendMail overloads.
    /// A new instance holds the same fallbacks GetMailParameters uses: port 25 and 15000 ms.
    /// </summary>
    public class MailParamters
    {
        public string MailFrom { get; set; }
        public string MailTo { get; set; }
        public string MailCC { get; set; }
        public string SmtpServer { get; set; }
        public string SendUserName { get; set; }
        public string SendPassword { get; set; }
        public int Port { get; set; }
        public int SmtpTimeout { get; set; }
        public bool HasSynchronSend { get; set; }
        public bool IsBodyHtml { get; set; }
        public bool EnableSsl { get; set; }

        public MailParamters()
        {
            Port = 25;
            SmtpTimeout = 15000;
        }
    }
}
