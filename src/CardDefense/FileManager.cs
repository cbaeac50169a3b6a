using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Welbetia;

namespace CardDefense
{
    /// <summary>
    /// Downloads the game's files from the "file" server source, under the resource root of
    /// FileLoader (host and root come from FileLoader, e.g. http://127.0.0.1:8888/data/...):
    /// - app parameters: "appparameters.txt", a properties text (key=value lines) handed to
    ///   AppParamters, then OnDownloadAppParameters runs;
    /// - table list: "tablelist.txt", one table name per line; it is also the list of the files
    ///   the source has (HasFile);
    /// - each table of the list: "&lt;name in lower case&gt;.gz", the gzip of its CSV; OpenTable hands
    ///   it to DataTable.LoadFromRemote; downloadFinished fires once every table is in;
    /// - version: "ver.txt", the newest build version name, compared with buildVerName;
    /// - asset bundles of listed files: "&lt;path in lower case&gt;.dat" (CheckAndRequest).
    /// Each download is a GET NetworkFrame run by this object, apart from the game's request queue.
    /// </summary>
    public class FileManager : MonoSingleton<FileManager>
    {
        public const string AppParametersFile = "appparameters.txt";
        public const string TableListFile = "tablelist.txt";
        public const string VerCheckerFile = "ver.txt";
        public const string TableExt = ".gz";
        public const string ServerListTableName = "db_serverlist";

        /// <summary>
        /// The version name of this build, shown on the title screen.
        /// </summary>
        public static readonly string buildVerName = "1.0.0";

        /// <summary>
        /// Set once the player is in the game: the version is checked again whenever the app gets
        /// the focus back.
        /// </summary>
        public static bool UseVerCheckerAfterLogin;

        /// <summary>
        /// Fires when the table list and every table of it are downloaded.
        /// </summary>
        public static event Action downloadFinished;

        /// <summary>
        /// Runs once the app parameters are downloaded and loaded into AppParamters.
        /// </summary>
        public Action OnDownloadAppParameters;

        /// <summary>
        /// The bundle found by the last CheckAndRequest, or null.
        /// </summary>
        public AssetBundle assetBundle { get; private set; }

        // Keys (PathToKey) of the files the source has, from the table list.
        private readonly HashSet<string> mFileKeys = new HashSet<string>();
        // Downloaded tables (gzip bytes) by key.
        private readonly Dictionary<string, byte[]> mTables = new Dictionary<string, byte[]>();
        private bool mVerChecking;
        private UIDialogueWindow mVerDialogueWindow;

        #region MONO

        private void Awake()
        {
            Init(this);
        }

        private void OnApplicationFocus(bool focusStatus)
        {
            if (UseVerCheckerAfterLogin && focusStatus && !mVerChecking && mVerDialogueWindow == null)
            {
                DownLoadVerChecker();
            }
        }
        #endregion

        #region Files

        /// <summary>
        /// The key of a file path: paths differ only in case name the same file (see FileLoader).
        /// </summary>
        public static string PathToKey(string path)
        {
            return path == null ? null : path.ToLower();
        }

        /// <summary>
        /// True when the file source has this file (it is in the table list).
        /// </summary>
        public bool HasFile(string path)
        {
            return !string.IsNullOrEmpty(path) && mFileKeys.Contains(PathToKey(path));
        }

        /// <summary>
        /// The gzip stream of a downloaded table, or null when it has not been downloaded.
        /// </summary>
        public Stream OpenTable(string name)
        {
            byte[] bytes;
            if (name != null && mTables.TryGetValue(PathToKey(name), out bytes))
            {
                return new MemoryStream(bytes, false);
            }
            return null;
        }

        /// <summary>
        /// Downloads the asset bundle of a listed file into assetBundle; assetBundle stays null
        /// for a file the source doesn't have or on a download error.
        /// </summary>
        public IEnumerator CheckAndRequest(string path)
        {
            assetBundle = null;
            if (!HasFile(path))
            {
                yield break;
            }
            WWW www = WWW.LoadFromCacheOrDownload(FileUrl(PathToKey(path) + FileLoader.FileExt), 0);
            yield return www;
            if (www.error != null)
            {
                Debug.LogError(string.Format("{0}::CheckAndRequest - '{1}' {2}", this, path, www.error));
                yield break;
            }
            assetBundle = www.assetBundle;
        }
        #endregion

        #region Downloads

        public void DownLoadAppParameters()
        {
            Download(AppParametersFile, stream =>
            {
                // A copy, so the reader may close it; the frame's stream goes back to its pool.
                AppParamters.Init(new MemoryStream(ReadBytes(stream), false));
                if (OnDownloadAppParameters != null)
                {
                    OnDownloadAppParameters();
                }
            });
        }

        /// <summary>
        /// Downloads the table list, then every table of it; downloadFinished fires when the last
        /// one is in. A table that fails keeps it from firing, so the caller can ask again.
        /// </summary>
        public void DownloadTableList()
        {
            Download(TableListFile, stream =>
            {
                List<string> names = ReadLines(stream);
                for (int i = 0; i < names.Count; i++)
                {
                    mFileKeys.Add(PathToKey(names[i]));
                }

                int remain = names.Count;
                if (remain == 0)
                {
                    OnDownloadFinished();
                    return;
                }
                for (int i = 0; i < names.Count; i++)
                {
                    DownloadTable(names[i], () =>
                    {
                        remain--;
                        if (remain == 0)
                        {
                            OnDownloadFinished();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Downloads the server list table again and reloads ServerListTable from it.
        /// </summary>
        public NetworkFrame DownloadServerList()
        {
            return DownloadTable(ServerListTableName, () =>
            {
                DataTable<ServerListTable, ServerListTable.Item>.Init();
            });
        }

        /// <summary>
        /// Downloads the newest version name; when it is not this build's, the player is told to
        /// update and the app quits on closing the dialog.
        /// </summary>
        public void DownLoadVerChecker()
        {
            mVerChecking = true;
            NetworkFrame frame = Download(VerCheckerFile, stream =>
            {
                string newestVer = ReadText(stream).Trim();
                if (newestVer.Length > 0 && newestVer != buildVerName)
                {
                    Debug.LogWarning(string.Format("{0}::DownLoadVerChecker - build {1}, newest {2}", this, buildVerName, newestVer));
                    mVerDialogueWindow = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.VerNotMatch);
                    mVerDialogueWindow.ReplaceSymbolOfMessageText(newestVer);
                    mVerDialogueWindow.AddEventClick(UIDialogueWindow.EventUsage.Self, () => { Application.Quit(); });
                }
            });
            StartCoroutine(EndVerChecking(frame));
        }

        private IEnumerator EndVerChecking(NetworkFrame frame)
        {
            while (!frame.isDone && !frame.isError)
            {
                yield return null;
            }
            mVerChecking = false;
        }

        private NetworkFrame DownloadTable(string name, Action onLoaded)
        {
            string key = PathToKey(name);
            return Download(key + TableExt, stream =>
            {
                mTables[key] = ReadBytes(stream);
                onLoaded();
            });
        }

        private void OnDownloadFinished()
        {
            Debug.Log(string.Format("{0} - {1} tables downloaded.", this, mTables.Count));
            if (downloadFinished != null)
            {
                downloadFinished();
            }
        }

        private static string FileUrl(string file)
        {
            FileLoader loader = FileLoader.Instance;
            return loader.host + "/" + loader.ResourceRoot + "/" + file;
        }

        /// <summary>
        /// GETs a file of the source; onLoaded gets the body on the main thread. The frame is
        /// done after onLoaded, or in error (onLoaded not called).
        /// </summary>
        private NetworkFrame Download(string file, Action<Stream> onLoaded)
        {
            NetworkFrame frame = new NetworkFrame(null, f =>
            {
                if (f.inStream != null)
                {
                    onLoaded(f.inStream);
                }
            });
            frame.uriBuilder = new UriBuilder(FileUrl(file));
            frame.networkMethod = "GET";
            StartCoroutine(RunFrame(frame));
            return frame;
        }

        private IEnumerator RunFrame(NetworkFrame frame)
        {
            frame.Send();
            while (frame.state != Network.Frame.State.RunningDelegate && !frame.isError)
            {
                yield return null;
            }
            if (frame.isError)
            {
                Debug.LogError(string.Format("{0} - download '{1}' failed: {2}", this, frame.networkUrl, frame.error.Message));
                yield break;
            }
            frame.Receive();
        }

        private static byte[] ReadBytes(Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        private static string ReadText(Stream stream)
        {
            return Encoding.UTF8.GetString(ReadBytes(stream)).TrimStart('\uFEFF');
        }

        private static List<string> ReadLines(Stream stream)
        {
            List<string> lines = new List<string>();
            string[] split = ReadText(stream).Split('\n');
            for (int i = 0; i < split.Length; i++)
            {
                string line = split[i].Trim();
                if (line.Length > 0)
                {
                    lines.Add(line);
                }
            }
            return lines;
        }
        #endregion
    }
}
