using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Models;

namespace Milavo.OfflineApp.Services
{
    public class ExamLogService
    {
        private List<ExamActionModel> list;
        private DirectoryInfo dir;
        public ExamLogService()
        {
            this.list = new List<ExamActionModel>();
            // Shares the logs folder with TriviaLogService; the .exm extension keeps the two sets
            // of files apart.
            this.dir = new DirectoryInfo(My.AddToFolder(My.DataFolder, "logs", true));
            foreach (FileInfo item in this.dir.GetFiles("*.exm"))
            {
                var model = File.ReadAllText(item.FullName).JsonTo<ExamActionModel>();
                model.FilePath = item.FullName;
                // The file name holds the item's Uid, so the Uid is restored from the name and not
                // from the JSON.
                model.Uid = Path.GetFileNameWithoutExtension(item.Name).ToGuid();
                list.Add(model);
            }
            Events.OnlineChange += this.OnOnlineChange;
            // Run once at construction so that files left from an earlier session upload if the
            // device is already online.
            this.OnOnlineChange(null,State.IsOnline);
        }

        private async void OnOnlineChange(object sender, bool e)
        {
            // Runs on any online change, including going offline; UploadOrSave then does nothing
            // because saveIfClosed is false.
            // A copy, since an exam saved while an upload is awaited joins the list.
            foreach (var item in this.list.Where(x=>x.FilePath.HasValue()).ToList())
            {
                // Items already on disk pass false so a failed retry does not write them again and
                // add a duplicate.
                await UploadOrSave(item,false);
            }
        }

        public async Task UploadOrSave(ExamActionModel item, bool saveIfClosed = true)
        {
            if (State.IsOnline)
            {
                try
                {
                    var bag = await My.RestApi.AddExam(item.ToRequest());
                    // Only a zero code deletes the file; any other code goes on to saving, so a new
                    // item is kept.
                    if (bag.Code == 0)
                    {
                        item.DeleteFile();
                        return;
                    }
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
