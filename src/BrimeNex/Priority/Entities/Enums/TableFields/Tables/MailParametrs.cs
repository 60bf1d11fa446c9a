namespace RALRIZA.BrimeNex.Priority.Entities.Enums.TableFields.Tables
{
    /// <summary>
    /// Column names of the mail settings table read by StaticMethods.GetMailParameters.
    /// </summary>
    public enum MailParametrs
    {
        MailFrom,
        MailTo,
        MailCc,
        SMTP,
        SMTPPort,
        SMTPTimeout,
        SendUserName,
        SendPassword,
    }
}
