/*
 * Keeps finished trivia games until the server accepts them. Each game is stored as a .trv JSON
 * file in the logs folder, named by its Uid, and loaded back at start-up. Whenever the online
 * state changes, stored games are offered again without being re-saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Models;

namespace Milavo.OfflineApp.Services
{
    public class TriviaLogService
    {
        private List<TriviaGameModel> list;
        private DirectoryInfo dir;

        public TriviaLogService()
        {
            this.list = new List<TriviaGameModel>();
            this.dir = new DirectoryInfo(My.AddToFolder(My.DataFolder, "logs", true));
            foreach (FileInfo item in this.dir.GetFiles("*.trv"))
            {
                var model = File.ReadAllText(item.FullName).JsonTo<TriviaGameModel>();
                model.FilePath = item.FullName;
                model.Uid = Path.GetFileNameWithoutExtension(item.Name).ToGuid();
                list.Add(model);
            }
            Events.OnlineChange += this.OnOnlineChange;
            // When this is built from State's static initializer, State.IsOnline still holds
            // false, so this first pass uploads nothing.
            this.OnOnlineChange(null, State.IsOnline);
        }

        private async void OnOnlineChange(object sender, bool e)
        {
            // A copy, since a game saved while an upload is awaited joins the list.
            foreach (var item in this.list.Where(x => x.FilePath.HasValue()).ToList())
            {
                await UploadOrSave(item, false);
            }
        }

        public async Task UploadOrSave(TriviaGameModel item, bool saveIfClosed = true)
        {
            if (State.IsOnline)
            {
                try
                {
                    var bag = await My.RestApi.AddTriviaGame(item);
                    // A positive code is thrown into the catch, so the game falls through to
                    // saving. Zero deletes the file. A negative code returns with neither a delete
                    // nor a save.
                    if (bag.Code > 0)
                    {
                        throw new System.Exception(bag.Msg);
                    }
                    else if (bag.Code == 0)
                    {
                        item.DeleteFile();
                    }
                    return;
                }
                catch (System.Exception)
                {
                }
            }
            if (saveIfClosed)
            {
                await item.SaveToFile(this.dir.FullName);
                this.list.Add(item);
            }
        }
    }
}
