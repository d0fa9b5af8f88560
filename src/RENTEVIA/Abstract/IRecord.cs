/*
 * Contracts for recording live rooms. IRecordProvider owns the sessions and finds a platform by
 * URL or by key. CreateSessionAsync takes a room URL and returns the session paired with a
 * SessionResult. Each IRecordPlatform bundles a live-source refresher, a login and a session
 * provider, and each of these three points back to it through a settable Platform property. A
 * session carries its room, platform, record status, folder and a ManualResetEvent, and gets its
 * platform and room through Initialization. Login goes through Cef handler interfaces, and each of
 * them holds a settable RecordAuth back-reference to the login.
 */
using RENTEVIA.Abstract.CefSharpOffScreen;
using RENTEVIA.Abstract.Messages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace RENTEVIA.Abstract
{
    /// <summary>
    /// Returned next to the session from CreateSessionAsync; Repeat is a distinct outcome, separate
    /// from both Success and Error.
    /// </summary>
    public enum SessionResult
    {
        Success,
        Repeat,
        Error,
    }

    /// <summary>
    /// A session exposes this status as settable, and separately from its IsRecording bool.
    /// </summary>
    public enum RecordStatus
    {
        None,
        Wait,
        Start,
        Running,
        Stop
    }

    public enum LiveStatus
    {
        Offline,
        Online,
    }

    public interface IRecordProvider
    {
        IEnumerable<IRecordSession> Sessions { get; }

        IRecordPlatform GetPlatformByUrl(string url);
        IRecordPlatform GetPlatformByKey(string key);
        Task<Tuple<IRecordSession, SessionResult>> CreateSessionAsync(string url);
        void RemoveSession(IRecordSession session);
        void RecordStart(IRecordSession session);
        void RecordEnd(IRecordSession session);
        void Start();
        void Stop();
        void LoadCache();
        void SetCache();
    }

    public interface IRecordPlatform
    {
        string Key { get; }

        string Name { get; }

        string Host { get; }

        int RefType { get; }

        IRecordLive Live { get; }

        IRecordLogin Login { get; }

        IRecordSessionProvider SessionProvider { get; }
    }

    public interface IRecordSessionProvider
    {
        void AddSession(IRecordSession session);

        void RemoveSession(IRecordSession session);

        void RefSession(string content);

        IRecordPlatform Platform { get; set; }
    }

    public interface IRecordLive
    {
        IRecordPlatform Platform { get; set; }
        /// <summary>
        /// Takes the room and a CancellationTokenSource, not a bare token, and returns a bool task.
        /// </summary>
        Task<bool> RefSourceAsync(IRecordRoom room, CancellationTokenSource cancellationToken);
    }

    public interface IRecordDownloader
    {
        /// <summary>
        /// Runs the download for one session to dest; cancellation goes through the
        /// CancellationTokenSource passed in.
        /// </summary>
        Task RunAsync(IRecordSession session, string dest, CancellationTokenSource cancellationToken);
    }

    public interface IRecordSession
    {
        string SessionId { get; }
        IRecordRoom Room { get; }
        IRecordPlatform Platform { get; }
        bool IsRecording { get; set; }
        RecordStatus RecordStatus { get; set; }
        string Folder { get; set; }
        ManualResetEvent ResetEvent { get; }

        void Initialization(IRecordPlatform platform, IRecordRoom room);
        void NotifyChanged(ChangedType type, string message);
    }

    public interface IRecordRoom
    {
        string RoomId { get; set; }
        string UserId { get; set; }
        string RoomUrl { get; set; }
        string RefenceUrl { get; set; } //引用地址
        string Nick { get; set; }
        string Title { get; set; }
        LiveStatus LiveStatus { get; set; }
        string LiveUrl { get; set; }
        /// <summary>
        /// An Equals overload that compares a platform and room pair; it is separate from
        /// object.Equals.
        /// </summary>
        bool Equals(IRecordPlatform platform, IRecordRoom room);
        object Cache { get; }
    }

    public interface IRecordInit
    {
        void Initialization();
    }

    public interface IRecordLogin
    {
        string Url { get; }
        bool IsLogin { get; }
        bool FilterUrl(string requestUrl);
        /// <summary>
        /// Completed receives a response body together with its request URL and returns a bool,
        /// whereas FilterUrl receives only the request URL.
        /// </summary>
        bool Completed(string content, string requestUrl);
        IRecordPlatform Platform { get; set; }

        IRecordCefRequestHandler RequestHandler { get; }
        IRecordCefLoadHandler LoadHandler { get; }
        IRecordCefResourceRequestHandler ResourceRequestHandler { get; }

        void OpenWindow(Window owner);
    }

    public interface IRecordCefLoadHandler
    {
        IRecordLogin RecordAuth { get; set; }
    }

    public interface IRecordCefRequestHandler
    {
        IRecordLogin RecordAuth { get; set; }
    }

    public interface IRecordCefResourceRequestHandler
    {
        IRecordLogin RecordAuth { get; set; }
    }

    public interface IRecordCefResponseFilter
    {
        /// <summary>
        /// Exposes the captured response bytes as a MemoryStream.
        /// </summary>
        MemoryStream ResponseStream { get; }
    }
}
