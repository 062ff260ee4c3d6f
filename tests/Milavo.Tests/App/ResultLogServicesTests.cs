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

        Assert.True(File.Exists(Path.Combine(TestSetup.LogsFolder, $"{result.Uid}.exm")));
        var loaded = TestSetup.Field<List<ExamActionModel>>(new ExamLogService(), "list").Single(x => x.Uid == result.Uid);
        Assert.Equal((7, 70, true), (loaded.ExamID, loaded.Answers.Single().QuestionID, loaded.Answers.Single().IsCorrect));
        loaded.DeleteFile();
    }

    [Fact]
    public async Task TriviaGame_Offline_IsSavedAsTrv_AndLoadedBackWithItsUid()
    {
        State.IsOnline = false;
        var game = new TriviaGameModel { AccountUid = Guid.NewGuid(), UserID = 2, Score = 30, Bonus = 5 };
        game.Answers.Add(new TriviaGame.UserTriviaA { TriviaQID = 11, HasAnswered = true, IsCorrect = true, Helps = TriviaGame.TriviaHelps._5050 });

        await new TriviaLogService().UploadOrSave(game);

        Assert.True(File.Exists(Path.Combine(TestSetup.LogsFolder, $"{game.Uid}.trv")));
        var loaded = TestSetup.Field<List<TriviaGameModel>>(new TriviaLogService(), "list").Single(x => x.Uid == game.Uid);
        Assert.Equal((30, 5, 11, TriviaGame.TriviaHelps._5050), (loaded.Score, loaded.Bonus, loaded.Answers.Single().TriviaQID, loaded.Answers.Single().Helps));
        loaded.DeleteFile();
    }
}
