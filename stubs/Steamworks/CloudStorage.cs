// Replacement for Steam's remote storage (cloud saves), not Steam's code: the "cloud" is the folder
// named by STEAM_CLOUD_DIR. Cloud is enabled for the app and the account only when that variable is
// set; async writes and reads do the work at once and report through CallResult<T> during the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultFileNotFound = 9 }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
    }

    public struct RemoteStorageFileWriteAsyncComplete_t
    {
        public EResult m_eResult;
    }

    public struct RemoteStorageFileReadAsyncComplete_t
    {
        public SteamAPICall_t m_hFileReadAsync;
        public EResult m_eResult;
        public uint m_cubRead;
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        public static CallResult<T> Create() { return new CallResult<T>(); }

        /// <summary>The result reaches the callback on the main thread, in the frame loop where there is one.</summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            // The stored result goes to func right here, or on the current
            // SynchronizationContext's next turn, not on a later SteamAPI.RunCallbacks call as in
            // Steamworks.NET; bIOFailure is always false, and with func null the result stays in
            // results.
            if (func == null || !SteamRemoteStorage.results.TryGetValue(hAPICall.m_SteamAPICall, out object result)) return;
            SteamRemoteStorage.results.Remove(hAPICall.m_SteamAPICall);
            var context = SynchronizationContext.Current;
            if (context != null) context.Post(_ => func((T)result, false), null);
            else func((T)result, false);
        }
    }

    public static class SteamRemoteStorage
    {
        internal static readonly Dictionary<ulong, object> results = new Dictionary<ulong, object>();
        static readonly Dictionary<ulong, byte[]> reads = new Dictionary<ulong, byte[]>();
        static ulong lastCall;
        const ulong Quota = 100 * 1024 * 1024;

        static string Folder { get { return Environment.GetEnvironmentVariable("STEAM_CLOUD_DIR"); } }
        static string PathOf(string file) { Directory.CreateDirectory(Folder); return Path.Combine(Folder, file); }
        static SteamAPICall_t Report(object result)
        {
            var call = new SteamAPICall_t(++lastCall);
            results[call.m_SteamAPICall] = result;
            return call;
        }

        public static bool IsCloudEnabledForApp() { return !string.IsNullOrEmpty(Folder); }
        public static bool IsCloudEnabledForAccount() { return !string.IsNullOrEmpty(Folder); }

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            if (!IsCloudEnabledForApp() || cubData < 0 || cubData > pvData.Length) return false;
            using (var fs = new FileStream(PathOf(pchFile), FileMode.Create)) fs.Write(pvData, 0, cubData);
            return true;
        }

        public static SteamAPICall_t FileWriteAsync(string pchFile, byte[] pvData, uint cubData)
        {
            // The file is written before the handle is returned, unlike Steam, which does the
            // write in the background.
            bool ok = FileWrite(pchFile, pvData, (int)cubData);
            return Report(new RemoteStorageFileWriteAsyncComplete_t { m_eResult = ok ? EResult.k_EResultOK : EResult.k_EResultFail });
        }

        public static SteamAPICall_t FileReadAsync(string pchFile, uint nOffset, uint cubToRead)
        {
            var result = new RemoteStorageFileReadAsyncComplete_t { m_eResult = EResult.k_EResultFileNotFound };
            var call = new SteamAPICall_t(lastCall + 1);
            if (FileExists(pchFile))
            {
                byte[] all = File.ReadAllBytes(PathOf(pchFile));
                int n = (int)Math.Max(0, Math.Min(cubToRead, all.Length - (long)nOffset));
                var data = new byte[n];
                Array.Copy(all, nOffset, data, 0, n);
                reads[call.m_SteamAPICall] = data;
                result.m_eResult = EResult.k_EResultOK;
                result.m_cubRead = (uint)n;
            }
            result.m_hFileReadAsync = call;
            return Report(result);
        }

        public static bool FileReadAsyncComplete(SteamAPICall_t hReadCall, byte[] pvBuffer, uint cubToRead)
        {
            if (!reads.TryGetValue(hReadCall.m_SteamAPICall, out var data)) return false;
            reads.Remove(hReadCall.m_SteamAPICall);
            Array.Copy(data, pvBuffer, Math.Min(Math.Min(data.Length, pvBuffer.Length), (int)cubToRead));
            return true;
        }

        public static bool FileExists(string pchFile) { return IsCloudEnabledForApp() && File.Exists(PathOf(pchFile)); }
        public static int GetFileSize(string pchFile) { return FileExists(pchFile) ? (int)new FileInfo(PathOf(pchFile)).Length : 0; }

        public static long GetFileTimestamp(string pchFile)
        {
            return FileExists(pchFile) ? new DateTimeOffset(File.GetLastWriteTimeUtc(PathOf(pchFile))).ToUnixTimeSeconds() : 0;
        }

        static string[] Files { get { return IsCloudEnabledForApp() && Directory.Exists(Folder) ? Directory.GetFiles(Folder) : new string[0]; } }
        public static int GetFileCount() { return Files.Length; }

        public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes)
        {
            string[] files = Files;
            pnFileSizeInBytes = 0;
            if (iFile < 0 || iFile >= files.Length) return "";
            pnFileSizeInBytes = (int)new FileInfo(files[iFile]).Length;
            return Path.GetFileName(files[iFile]);
        }

        public static bool GetQuota(out ulong pnTotalBytes, out ulong puAvailableBytes)
        {
            ulong used = 0;
            foreach (var f in Files) used += (ulong)new FileInfo(f).Length;
            // The total is fixed at 100 MiB here, whereas Steam reports the quota set for the app.
            pnTotalBytes = Quota;
            puAvailableBytes = used > Quota ? 0 : Quota - used;
            return IsCloudEnabledForApp();
        }
    }
}
