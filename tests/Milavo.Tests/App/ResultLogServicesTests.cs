/*
 * Tests the exam, trivia and video log services. When offline, UploadOrSave writes a result to a
 * file named by its Uid; when online, it sends the result. A new service instance loads saved
 * files into its private list, and an OnlineChange event sends the files left behind. Each test
 * sets State.IsOnline itself, since State is static and shared. Files a test creates are removed
 * with DeleteFile so that later tests do not load them.
 */
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;

namespace Milavo.Tests.App;

public class ResultLogServicesTests
{
    [Fact]
    public async Task ExamResult_Offline_IsSavedAsExm_AndLoadedBackWithItsUid()
    {
        State.IsOnline = false;
        var result = new ExamActionModel { AccountUid = Guid.NewGuid(), UserID = 1, ExamID = 7 };
        result.Answers.Add(new ExamAnswerActionModel { QuestionID = 70, IsCorrect = true });

        await new ExamLogService().UploadOrSave(result);
        // Taken a second before it is read back, so a load time would differ from it.
        await Task.Delay(1100);

        Assert.True(File.Exists(Path.Combine(TestSetup.LogsFolder, $"{result.Uid}.exm")));
        // A fresh ExamLogService reads the logs folder. Its private list is reached through
        // TestSetup.Field, and the saved result is picked out from any others by its Uid.
        var loaded = TestSetup.Field<List<ExamActionModel>>(new ExamLogService(), "list").Single(x => x.Uid == result.Uid);
        Assert.Equal((7, 70, true), (loaded.ExamID, loaded.Answers.Single().QuestionID, loaded.Answers.Single().IsCorrect));
        // Created must come back as saved, not as the time of loading.
        Assert.Equal(result.Created, loaded.Created);
        loaded.DeleteFile();
    }

    [Fact]
    public async Task TriviaGame_Offline_IsSavedAsTrv_AndLoadedBackWithItsUid()
    {
        State.IsOnline = false;
        var game = new TriviaGameModel { AccountUid = Guid.NewGuid(), UserID = 2, Score = 30, Bonus = 5 };
        game.Answers.Add(new TriviaGame.UserTriviaA { TriviaQID = 11, HasAnswered = true, IsCorrect = true, Helps = TriviaGame.TriviaHelps._5050 });

        await new TriviaLogService().UploadOrSave(game);
        // Saved again, shorter: the file holds only the new JSON.
        game.Score = 3;
        // SaveToFile rewrites the same Uid-named .trv file. Going from 30 to 3 drops one
        // character, so any bytes left over from the longer text would break the JSON.
        await game.SaveToFile(TestSetup.LogsFolder);

        Assert.True(File.Exists(Path.Combine(TestSetup.LogsFolder, $"{game.Uid}.trv")));
        var loaded = TestSetup.Field<List<TriviaGameModel>>(new TriviaLogService(), "list").Single(x => x.Uid == game.Uid);
        // A Score of 3 shows the second save won, while Bonus and the answer's 5050 help came
        // through unchanged.
        Assert.Equal((3, 5, 11, TriviaGame.TriviaHelps._5050), (loaded.Score, loaded.Bonus, loaded.Answers.Single().TriviaQID, loaded.Answers.Single().Helps));
        loaded.DeleteFile();
    }

    [Fact]
    public async Task ResultsSavedOffline_AfterAccountLogoutDeletedTheDataFolder_LandAsTheirFiles()
    {
        State.IsOnline = false;
        var exams = new ExamLogService();
        var trivia = new TriviaLogService();
        var videos = new VideoLogService();
        var exam = new ExamActionModel { AccountUid = Guid.NewGuid(), UserID = 3, ExamID = 9 };
        var game = new TriviaGameModel { AccountUid = Guid.NewGuid(), UserID = 3, Score = 10 };
        // The Pause entry gives the session a log to write.
        var session = videos.OpenSession(Guid.NewGuid(), 3, 9);
        session.Logs!.Add(new ViewActionModel.ViewActionEntry(ViewActionTypes.Pause, 1));
        // As My.AccountLogout does, logs/ included.
        Directory.Delete(TestSetup.DataFolder, true);

        // Each service must recreate the logs folder it writes to rather than assume the folder is
        // there.
        await exams.UploadOrSave(exam);
        await trivia.UploadOrSave(game);
        await videos.UploadOrSave(session);

        Assert.True(File.Exists(Path.Combine(TestSetup.LogsFolder, $"{exam.Uid}.exm")));
        Assert.True(File.Exists(Path.Combine(TestSetup.LogsFolder, $"{game.Uid}.trv")));
        // Video sessions are saved under their Session value with ".log", unlike the Uid-named
        // exam and trivia files.
        Assert.True(File.Exists(Path.Combine(TestSetup.LogsFolder, session.Session + ".log")));
        exam.DeleteFile();
        game.DeleteFile();
        session.DeleteFile();
    }

    [Fact]
    public async Task ExamResult_Online_IsDelivered_AndOneSavedOfflineIsSentWhenOnlineChangeFires()
    {
        // A random user id separates this test's exams from any others in backend.Received.
        var userID = Random.Shared.Next();
        var sentNow = new ExamActionModel { AccountUid = BackendStub.AccountUid, UserID = userID, ExamID = 1 };
        var sentLater = new ExamActionModel { AccountUid = BackendStub.AccountUid, UserID = userID, ExamID = 2 };
        sentNow.Answers.Add(new ExamAnswerActionModel { QuestionID = 10, IsCorrect = true });
        var service = new ExamLogService();
        State.IsOnline = false;
        // This result is saved while offline and waits on disk until the OnlineChange below.
        await service.UploadOrSave(sentLater);
        var file = Path.Combine(TestSetup.LogsFolder, $"{sentLater.Uid}.exm");
        Assert.True(File.Exists(file));

        await using var backend = await BackendStub.StartAsync();
        State.IsOnline = true;
        // Sent at once since IsOnline is true; on success no file is written, as the last assert
        // checks.
        await service.UploadOrSave(sentNow);
        // One the server refuses, of another account, is kept on file.
        var refused = new ExamActionModel { AccountUid = Guid.NewGuid(), UserID = userID, ExamID = 3 };
        await service.UploadOrSave(refused);
        // Raising OnlineChange makes the service send its saved files in the background, so the
        // test polls until the file is gone.
        Events.OnOnlineChange();
        await TestSetup.Until(() => !File.Exists(file));

        // The backend answers an exam of an unknown account with code 404, and the service keeps
        // that result on disk.
        Assert.True(File.Exists(Path.Combine(TestSetup.LogsFolder, $"{refused.Uid}.exm")));
        refused.DeleteFile();
        var exams = backend.Received.Exams.Where(x => (int)x["userID"]! == userID).ToList();
        var first = exams.Single(x => (int)x["examID"]! == 1);
        // Answers go out with examQID in place of QuestionID, so the names sent differ from the
        // model's.
        Assert.Equal((10, true), ((int)first["answers"]![0]!["examQID"]!, (bool)first["answers"]![0]!["isCorrect"]!));
        Assert.Contains(exams, x => (int)x["examID"]! == 2);
        Assert.False(File.Exists(Path.Combine(TestSetup.LogsFolder, $"{sentNow.Uid}.exm")));
    }

    [Fact]
    public async Task TriviaGame_Online_IsDelivered_AndOneSavedOfflineIsSentWhenOnlineChangeFires()
    {
        var userID = Random.Shared.Next();
        var sentNow = new TriviaGameModel { AccountUid = BackendStub.AccountUid, UserID = userID, Score = 40 };
        var sentLater = new TriviaGameModel { AccountUid = BackendStub.AccountUid, UserID = userID, Score = 70 };
        sentNow.Answers.Add(new TriviaGame.UserTriviaA { TriviaQID = 21, IsCorrect = true, Score = 10 });
        var service = new TriviaLogService();
        State.IsOnline = false;
        await service.UploadOrSave(sentLater);
        var file = Path.Combine(TestSetup.LogsFolder, $"{sentLater.Uid}.trv");
        Assert.True(File.Exists(file));

        await using var backend = await BackendStub.StartAsync();
        State.IsOnline = true;
        await service.UploadOrSave(sentNow);
        Events.OnOnlineChange();
        await TestSetup.Until(() => !File.Exists(file));

        // Trivia games arrive as challenges with short keys: u for the user id, s for the score,
        // as for the answers and qid for the question.
        var games = backend.Received.Challenges.Where(x => (int)x["u"]! == userID).ToList();
        Assert.Equal(21, (int)games.Single(x => (int)x["s"]! == 40)["as"]![0]!["qid"]!);
        Assert.Contains(games, x => (int)x["s"]! == 70);
        Assert.False(File.Exists(Path.Combine(TestSetup.LogsFolder, $"{sentNow.Uid}.trv")));
    }
}
