/*
 * Tests My. Save must write a file that is not plain JSON, yet reads back through Decrypt with
 * My's private key. CloneMe must copy the app into a given folder and return a path inside it.
 */
using System.Reflection;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Models;

namespace Milavo.Tests.App;

public class MyTests
{
    [Fact]
    public async Task Save_WritesEncryptedData_ThatLoadsBackWithTheKey()
    {
        var data = new Data
        {
            Uid = Guid.NewGuid(),
            FName = "דנה",
            LName = "כהן",
            HasCourse = true,
            Users = new List<User> { new() { Id = 3, Name = "נועה", Limit = new LimitInfo("2V"), Pwd = "1234" } }
        };

        await My.Save(data, "save-test.d");

        var text = File.ReadAllText(Path.Combine(My.DataFolder, "save-test.d"));
        Assert.DoesNotContain("נועה", text);
        // Reading the saved text as JSON must fail, which shows Save did not write plain JSON.
        Assert.Throws<System.Text.Json.JsonException>(() => text.JsonTo<Data>());
        // What My.Load does with the file: decrypt with My's key, then read the JSON.
        var key = (string)typeof(My).GetField("ENCRYPTION_KEY", BindingFlags.NonPublic | BindingFlags.Static)!.GetRawConstantValue()!;
        // The key is read by reflection from the private constant, so the test follows any change
        // to it.
        var loaded = text.Decrypt(key).JsonTo<Data>();
        // Comparing the JSON of both objects checks every serialized property at once, the users'
        // LimitInfo included.
        Assert.Equal(data.ToJson(), loaded.ToJson());
        Assert.Equal((LimitInfo.LimitUnits.Videos, 2), (loaded.Users![0].Limit.Unit, loaded.Users[0].Limit.Value));
    }

    [Fact]
    public void CloneMe_CopiesTheAppFolder_AndGivesTheClonedAppPath()
    {
        var target = Directory.CreateTempSubdirectory("milavo-clone").FullName;

        var cloned = My.CloneMe(target);

        Assert.StartsWith(target, cloned);
        Assert.True(File.Exists(cloned));
        // The temporary folder is removed only when every assert passes; a failing test leaves it
        // behind.
        Directory.Delete(target, true);
    }
}
