/*
 * Plain list-row wrapper that copies a User's id, name, gender flag and password into settable
 * properties. It keeps the original as Item and carries the Select command supplied by the caller.
 * Its setters raise no change notifications.
 */
using System.Windows.Input;
using Milavo.OfflineApp.Models;

namespace Milavo.OfflineApp.ViewModels;

public class UserViewModel
{
    public UserViewModel(User item, ICommand select)
    {
        Id = item.Id;
        Name = item.Name;
        IsMale = item.IsMale;
        Pwd = item.Pwd;
        Item = item;
        Select = select;
    }

    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool IsMale { get; set; }
    public string Pwd { get; set; } = string.Empty;
    public User Item { get; }
    public ICommand Select { get; set; }
}
