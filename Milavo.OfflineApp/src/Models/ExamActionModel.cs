/*
 * Captures one user's exam attempt and moves it through three steps. BuildFromView copies the
 * current account, user and exam together with each question's correctness. SaveToFile writes the
 * attempt as JSON to "{Uid}.exm" and records the path, and DeleteFile later removes that file.
 * ToRequest maps the attempt onto UserExam, carrying the timestamps across. SyncService leaves
 * .exm files out of its redundant-file cleanup, so saved attempts survive a sync.
 */
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels;
using System.IO;
using System.Text.Json.Serialization;

namespace Milavo.OfflineApp.Models;

public class ExamActionModel
{
    public static ExamActionModel BuildFromView(ExamViewModel item)
    {
        // Reads State.CurrAccount and State.CurrUser with null-forgiving operators, so both must
        // be set before an exam is built.
        var rc = new ExamActionModel
        {
            AccountUid = State.CurrAccount!.Uid,
            UserID = State.CurrUser!.Id,
            ExamID = item.Exam.Id
        };

        // ToArray takes a snapshot, so the loop does not depend on the Questions collection
        // staying unchanged while it runs.
        foreach (var q in item.Questions!.ToArray())
        {
            rc.Answers.Add(new ExamAnswerActionModel
            {
                QuestionID = q.Item.Id,
                IsCorrect = q.IsCorrect
            });
        }

        return rc;
    }

    /// <summary>
    /// Not serialized, so an object read back from JSON gets a new Uid, and a later SaveToFile
    /// would write to a different file name.
    /// </summary>
    [JsonIgnore]
    public Guid Uid { get; set; } = Guid.NewGuid();

    [JsonPropertyName("a")]
    public Guid AccountUid { get; set; }

    [JsonPropertyName("u")]
    public int UserID { get; set; }

    [JsonPropertyName("e")]
    public int ExamID { get; set; }

    /// <summary>
    /// Init-only, so the value is fixed when the object is created, or read back from its file.
    /// </summary>
    [JsonPropertyName("c")]
    public long Created { get; init; } = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    [JsonPropertyName("as")]
    public List<ExamAnswerActionModel> Answers { get; set; } = [];

    [JsonIgnore]
    public string FilePath { get; set; } = string.Empty;

    public async Task SaveToFile(string folder)
    {
        // The path is recorded before writing, so DeleteFile can find the file later.
        FilePath = My.AddToFolder(folder, $"{Uid}.exm", false);
        Directory.CreateDirectory(folder);
        await using var fs = new FileStream(FilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
        await using var writer = new StreamWriter(fs);
        await writer.WriteAsync(this.ToJson());
    }

    public void DeleteFile()
    {
        // Does nothing when no file was saved or the file is already gone. The path is cleared
        // only after the delete succeeds.
        if (FilePath.IsEmpty())
            return;
        if (!File.Exists(FilePath))
            return;
        File.Delete(FilePath);
        FilePath = string.Empty;
    }

    public UserExam ToRequest()
    {
        return new UserExam
        {
            AccountUid = AccountUid,
            UserID = UserID,
            ExamID = ExamID,
            Created = Created,
            Answers = Answers.Select(a => new UserExam.UserExamA
            {
                ExamQID = a.QuestionID,
                IsCorrect = a.IsCorrect,
                Created = a.Created,
            }).ToList()
        };
    }
}
