/*
 * Login request built either from email and password or from a trial id. The trial constructor
 * leaves Email and Pwd null, so a Required check on it would fail if it were run.
 */
using System.ComponentModel.DataAnnotations;

namespace Milavo.OfflineApp.Models;

public class OfflineLoginReq
{
    public OfflineLoginReq()
    {
    }

    public OfflineLoginReq(string email, string pwd)
    {
        Email = email;
        Pwd = pwd;
    }

    public OfflineLoginReq(string trialUid)
    {
        TrialUid = trialUid;
    }

    [Required]
    [EmailAddress]
    public string? Email { get; set; }

    [Required]
    public string? Pwd { get; set; }

    public string? TrialUid { get; set; }
}
