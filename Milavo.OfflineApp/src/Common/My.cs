/*
 * Holds app-wide helpers: paths under the app and data folders, backend addresses, lazily built
 * gRPC and REST clients, and a per-machine id. It also runs the login and logout flows, which swap
 * State's account, user, page and modal and raise the matching Events. Load and Save move Data and
 * DataTrivia between State and JSON files in DataFolder, decrypting or encrypting when the key has
 * a value. AccountLogout deletes DataFolder, and Save recreates it on its next call.
 */
using Grpc.Core;
using Grpc.Net.Client;
using Grpc.Net.Client.Web;
using Milavo.Grpc.OfflineData;
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels;
using Milavo.OfflineApp.ViewModels.Challenges;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;

namespace Milavo.OfflineApp.Common;

public static class My
{
    internal const string FILE_DATA = "data.d";
    internal const string FILE_TRIVIA = "trivia.d";
    const string ENCRYPTION_KEY = "<encryption-key>";
    static string dataFolder;
    static OfflineData.OfflineDataClient grpcClient;
    static IRestApi restApi;
    static string cpuID;

    /// <summary>
    /// Environment variables MILAVO_API_BASE and MILAVO_FILES_BASE point the app at another
    /// backend and file store.
    /// </summary>
    public static string ApiBase => Environment.GetEnvironmentVariable("MILAVO_API_BASE") ?? "https://api.video-service.example";
    /// <summary>
    /// Both base addresses are read from the environment on each access, but GrpcClient and RestApi
    /// capture them once when first built.
    /// </summary>
    public static string FilesBase => Environment.GetEnvironmentVariable("MILAVO_FILES_BASE") ?? "https://files.example";
    public static string ApiVersion => "v1";

    public static string AppFilePath => Assembly.GetEntryAssembly()!.Location;

    /// <summary>
    /// gets app file name without extension
    /// </summary>
    public static string AppFileName => Path.GetFileNameWithoutExtension(AppFilePath);

    /// <summary>
    /// gets app folder on drive
    /// </summary>
    public static string AppFolder => Path.GetDirectoryName(AppFilePath);

    /// <summary>
    /// gets a folder or file path and concatinate with eapp folder path
    /// </summary>
    /// <param name="path">folder or file path to get absolut path for</param>
    /// <param name="validate">if true makes sure the folder exists</param>
    /// <returns></returns>
    public static string AddToAppFolder(string path, bool validate = false) => AddToFolder(AppFolder, path, validate);
    /// <summary>
    /// Returns root unchanged for an empty path. Backslashes at both ends are trimmed first because
    /// Path.Combine discards root when the second part is rooted: AddToFolder(@"C:\app", @"\logs\")
    /// gives C:\app\logs instead of \logs. With validate the combined path is created as a
    /// directory, so pass only folder paths then.
    /// </summary>
    public static string AddToFolder(string root, string path, bool validate = false)
    {
        if (path.IsEmpty())
        {
            return root;
        }

        path = path.Trim('\\');
        var newPath = Path.Combine(root, path);

        if (validate && !Directory.Exists(newPath))
        {
            Directory.CreateDirectory(newPath);
        }

        return newPath;
    }

    /// <summary>
    /// c:\programdata\Milavo\data
    /// </summary>
    public static string DataFolder
    {
        get
        {
            if (dataFolder.HasValue())
            {
                return dataFolder;
            }

            // Computed once and cached in dataFolder, and the folder is created here on first
            // read. A later AccountLogout deletion is not undone by this getter, so writers such
            // as Save check for the folder again.
            dataFolder = AddToFolder(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Milavo\data", true);
            return dataFolder;
        }
    }

    public static string CurrVersion => Assembly.GetEntryAssembly().GetName().Version.ToString();
    public static double AvailableFreeSpace
    {
        get
        {
            // Measures the drive that holds DataFolder; a drive that isn't ready reports 0 instead
            // of throwing.
            var info = new DriveInfo(new DirectoryInfo(DataFolder).Root.FullName);

            if (!info.IsReady)
            {
                return 0;
            }

            return info.AvailableFreeSpace.ToGigaBytes();
        }
    }
    /// <summary>
    /// ApiUrl adds the version segment and serves as the REST and hub base, while GrpcClient uses
    /// ApiBase without it.
    /// </summary>
    public static string ApiUrl => $"{ApiBase}/{ApiVersion}";
    public static OfflineData.OfflineDataClient GrpcClient
    {
        get
        {
            if (grpcClient is not null)
            {
                return grpcClient;
            }

            // Built on first read and reused afterwards; the channel speaks gRPC-Web through
            // GrpcWebHandler over a plain HttpClientHandler.
            var httpHandler = new HttpClientHandler();

            var channelOptions = new GrpcChannelOptions
            {
                HttpHandler = new GrpcWebHandler(httpHandler)
            };

            grpcClient = new OfflineData.OfflineDataClient(GrpcChannel.ForAddress(ApiBase, channelOptions));
            return grpcClient;
        }
    }
    public static IRestApi RestApi
    {
        get
        {
            if (restApi is null)
            {
                var options = JsonExtensions.GetSettings();

                var refitSetting = new Refit.RefitSettings
                {
                    HttpMessageHandlerFactory = () => new HttpClientHandler(),
                    ContentSerializer = new Refit.SystemTextJsonContentSerializer(options)
                };

                // Requests use ApiUrl as base and time out after 2 seconds. VideoLogService treats
                // a thrown REST call as a failed upload and keeps that entry.
                restApi = Refit.RestService.For<IRestApi>(new HttpClient { BaseAddress = new Uri(ApiUrl), Timeout = TimeSpan.FromSeconds(2) }, refitSetting);
            }

            return restApi;
        }
    }

    /// <summary>
    /// since we need this computer accounts late on we need to saved the CPUID on the file system
    /// of not create it one time.
    /// </summary>
    internal static string CPU
    {
        get
        {
            // The id is generated first but replaced by the file content when milavo.dat exists,
            // so the stored value persists across runs.
            if (cpuID.IsEmpty())
            {
                // id created for each computer but will be saved with account uid.
                //so we can have multiple computer deferenet ids to the same account
                cpuID = Guid.NewGuid().ToString("N").ToUpper();
                //save file on the file system.
                var filePath = My.AddToAppFolder("milavo.dat");

                // milavo.dat lives in AppFolder, not DataFolder, so AccountLogout's deletion of
                // the data folder leaves the machine id in place.
                if (File.Exists(filePath))
                {
                    //read.
                    cpuID = File.ReadAllText(filePath);
                }
                else
                {
                    //create.
                    File.WriteAllText(filePath, cpuID);
                }

            }

            return cpuID;
        }
    }
    /// <summary>
    /// Copies every file under AppFolder, subfolders included, into targetFolder by swapping the
    /// folder prefix in each path. With AppFolder C:\app and target D:\t, C:\app\x\a.dll goes to
    /// D:\t\x\a.dll. Files already at the target are skipped, not overwritten. Returns the entry
    /// assembly's path inside the copy.
    /// </summary>
    public static string CloneMe(string targetFolder)
    {
        var appPath = AppFolder;
        DirectoryInfo dir = new DirectoryInfo(appPath);
        foreach (var file in dir.GetFiles("*.*", SearchOption.AllDirectories))
        {
            if (!Directory.Exists(targetFolder))
            {
                Directory.CreateDirectory(targetFolder);
            }

            var sourceDir = file.Directory.FullName.Replace(appPath, targetFolder);

            if (sourceDir != targetFolder && !Directory.Exists(sourceDir))
            {
                Directory.CreateDirectory(sourceDir);
            }

            var newFile = file.FullName.Replace(appPath, targetFolder);

            if (!File.Exists(newFile))
            {
                file.CopyTo(newFile);
            }

        }

        return AppFilePath.Replace(AppFolder, targetFolder);
    }
    /// <summary>
    /// Starts cmd with args and blocks the calling thread until the process exits; the exit code is
    /// not read.
    /// </summary>
    public static void ExecuteCommand(string cmd, string args = "")
    {
        using var proc = new Process()
        {
            StartInfo = new ProcessStartInfo(cmd, args)
            {
                WindowStyle = ProcessWindowStyle.Hidden
            }
        };

        proc.Start();
        proc.WaitForExit();
    }
    public static void AccountLogin(OfflineAuthAccount account)
    {
        // The account is stored before Events fire so that handlers find it in State; the user
        // list modal opens last.
        State.CurrAccount = account;
        Events.OnAccountLogin();
        State.CurrModal = new UsersListViewModel();
    }
    public static void AccountLogout()
    {
        State.CurrAccount = null;
        State.CurrUser = null;
        State.CurrData = null;
        // Page and modal are disposed before AccountLogout handlers run. CurrPage still points at
        // the disposed page until it is set to null at the end.
        State.CurrPage?.Dispose();
        State.CurrModal?.Dispose();
        Events.OnAccountLogout();

        // Retries the folder delete. An attempt that throws while i is 3 or less waits 500 ms and
        // tries again, so at most four attempts are made. A fourth failure is swallowed and leaves
        // the folder in place.
        var i = 0;

        while (true)
        {
            try
            {
                i++;
                if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
                break;
            }
            catch
            {
                if (i <= 3)
                {
                    Thread.Sleep(500);
                    continue;
                }
            }

            break;
        }

        State.CurrModal = new AccountLoginViewModel();
        State.CurrPage = null;
    }
    public static void UserLogin(User user)
    {
        State.CurrUser = user;
        Events.OnUserLogin();
        State.CurrModal = null;
        State.CurrPage = new VideoListViewModel();
    }

    public static void UserLogout()
    {
        State.CurrUser = null;
        Events.OnUserLogout();
        State.CurrPage = null;
        State.CurrModal = new UsersListViewModel();
    }

    /// <summary>
    /// Raises UserLogin without changing State.CurrUser, then closes the modal and shows the
    /// challenges instructions page.
    /// </summary>
    public static void OpenChallenges()
    {
        Events.OnUserLogin();
        State.CurrModal = null;
        State.CurrPage = new ChallengesInstructionsViewModel();
    }
    public static Window MainWindow { get; private set; }
    /// <summary>
    /// Stores the window, then loads data.d into State.CurrData and trivia.d into
    /// State.CurrDataTrivia, each only if its file exists. FileShare.ReadWrite lets the read go
    /// ahead while another handle has the file open for writing.
    /// </summary>
    public static async Task Load(Window mainWindow)
    {
        MainWindow = mainWindow;

        var filePath = Path.Combine(DataFolder, FILE_DATA);

        if (File.Exists(filePath))
        {
            string data;

            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(fs))
            {
                data = await reader.ReadToEndAsync();
            }

            if (ENCRYPTION_KEY.HasValue())
            {
                data = data.Decrypt(ENCRYPTION_KEY);
            }

            // A file that doesn't parse as JSON is deleted so it can't fail again on the next
            // start, and State keeps its previous value. Only JsonException is caught, so other
            // errors reach the caller.
            try
            {
                State.CurrData = data.JsonTo<Data>();


            }
            catch (System.Text.Json.JsonException)
            {
                File.Delete(filePath);
            }
        }

        filePath = Path.Combine(DataFolder, FILE_TRIVIA);

        if (File.Exists(filePath))
        {
            string data;

            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(fs))
            {
                data = await reader.ReadToEndAsync();
            }

            if (ENCRYPTION_KEY.HasValue())
            {
                data = data.Decrypt(ENCRYPTION_KEY);
            }

            try
            {
                State.CurrDataTrivia = data.JsonTo<DataTrivia>();


            }
            catch (System.Text.Json.JsonException)
            {
                File.Delete(filePath);
            }
        }
    }

    /// <summary>
    /// Serializes data to JSON, encrypts it when the key has a value, and writes it to fileName in
    /// DataFolder.
    /// </summary>
    public static async Task Save(object data, string fileName)
    {
        var filePath = Path.Combine(DataFolder, fileName);

        // The old file is deleted first because OpenOrCreate does not truncate, so shorter content
        // written over a longer file would leave the old tail behind.
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        // DataFolder is cached, so after AccountLogout has deleted the folder it must be recreated
        // here.
        if (!Directory.Exists(DataFolder))
        {
            Directory.CreateDirectory(DataFolder);
        }

        var json = data.ToJson();

        if (ENCRYPTION_KEY.HasValue())
        {
            json = json.Encrypt(ENCRYPTION_KEY);
        }

        using var fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
        using var writer = new StreamWriter(fs);

        await writer.WriteAsync(json);
    }
}
