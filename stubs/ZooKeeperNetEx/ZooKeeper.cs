// Replacement for the ZooKeeperNetEx package (not served here), with only the members that the
// project calls. It hands every call on to Debian's ZooKeeper C client, libzookeeper_mt.so.2.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using org.apache.zookeeper.data;

namespace org.apache.zookeeper
{
    public class ZooKeeper
    {
        private const string Lib = "libzookeeper_mt.so.2";
        private const int SessionEvent = -1;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void WatcherFn(IntPtr zh, int type, int state, IntPtr path, IntPtr ctx);

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeVector
        {
            public int Count;
            public IntPtr Data;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeAcl
        {
            public int Perms;
            public IntPtr Scheme;
            public IntPtr Id;
        }

        [DllImport(Lib)]
        private static extern IntPtr zookeeper_init(string host, WatcherFn fn, int recvTimeout, IntPtr clientId, IntPtr context, int flags);

        [DllImport(Lib)]
        private static extern int zookeeper_close(IntPtr zh);

        [DllImport(Lib)]
        private static extern int zoo_wget(IntPtr zh, string path, WatcherFn watcher, IntPtr watcherCtx, byte[] buffer, ref int bufferLen, [Out] Stat stat);

        [DllImport(Lib)]
        private static extern int zoo_wget_children2(IntPtr zh, string path, WatcherFn watcher, IntPtr watcherCtx, ref NativeVector strings, [Out] Stat stat);

        [DllImport(Lib)]
        private static extern int zoo_set2(IntPtr zh, string path, byte[] buffer, int bufferLen, int version, [Out] Stat stat);

        [DllImport(Lib)]
        private static extern int zoo_get_acl(IntPtr zh, string path, ref NativeVector acl, [Out] Stat stat);

        [DllImport(Lib)]
        private static extern int zoo_set_acl(IntPtr zh, string path, int version, ref NativeVector acl);

        [DllImport(Lib)]
        private static extern int zoo_exists(IntPtr zh, string path, int watch, [Out] Stat stat);

        [DllImport(Lib)]
        private static extern int deallocate_String_vector(ref NativeVector v);

        [DllImport(Lib)]
        private static extern int deallocate_ACL_vector(ref NativeVector v);

        [DllImport(Lib)]
        private static extern IntPtr zerror(int rc);

        [DllImport(Lib)]
        private static extern void zoo_set_debug_level(int level);

        // Kept in static fields so that the collector never frees a callback the C client holds.
        // The session's watcher gets every session event; a watch set on a path fires once.
        private static readonly WatcherFn SessionFn = (zh, type, state, path, ctx) =>
            Fire((Watcher)GCHandle.FromIntPtr(ctx).Target, type, state, path);

        private static readonly WatcherFn WatchFn = (zh, type, state, path, ctx) =>
        {
            if (type == SessionEvent)
            {
                return;
            }

            GCHandle handle = GCHandle.FromIntPtr(ctx);
            var watcher = (Watcher)handle.Target;
            handle.Free();
            Fire(watcher, type, state, path);
        };

        private readonly GCHandle _sessionWatcher;
        private readonly IntPtr _zh;

        static ZooKeeper()
        {
            // Warnings and errors only: the C client logs every connection step at INFO.
            zoo_set_debug_level(2);
        }

        public ZooKeeper(string connectString, int sessionTimeout, Watcher watcher)
        {
            _sessionWatcher = GCHandle.Alloc(watcher);
            _zh = zookeeper_init(connectString, SessionFn, sessionTimeout, IntPtr.Zero, GCHandle.ToIntPtr(_sessionWatcher), 0);
            if (_zh == IntPtr.Zero)
            {
                throw new ArgumentException("cannot open a session to " + connectString);
            }
        }

        public Task closeAsync()
        {
            return Task.Run(() =>
            {
                zookeeper_close(_zh);
                _sessionWatcher.Free();
            });
        }

        public Task<DataResult> getDataAsync(string path, bool watch)
        {
            return getDataAsync(path, watch ? (Watcher)_sessionWatcher.Target : null);
        }

        public Task<DataResult> getDataAsync(string path, Watcher watcher)
        {
            return Run(path, watcher, (fn, ctx) =>
            {
                var stat = new Stat();
                var buffer = new byte[1 << 20];
                int length = buffer.Length;
                Check(zoo_wget(_zh, path, fn, ctx, buffer, ref length, stat), path);
                byte[] data = null;
                if (length >= 0)
                {
                    data = new byte[length];
                    Array.Copy(buffer, data, length);
                }

                return new DataResult(data, stat);
            });
        }

        public Task<ChildrenResult> getChildrenAsync(string path, Watcher watcher)
        {
            return Run(path, watcher, (fn, ctx) =>
            {
                var stat = new Stat();
                var strings = new NativeVector();
                Check(zoo_wget_children2(_zh, path, fn, ctx, ref strings, stat), path);
                var children = new List<string>();
                for (int i = 0; i < strings.Count; i++)
                {
                    children.Add(Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(strings.Data, i * IntPtr.Size)));
                }

                deallocate_String_vector(ref strings);
                return new ChildrenResult(children, stat);
            });
        }

        public Task<Stat> setDataAsync(string path, byte[] data, int version)
        {
            return Task.Run(() =>
            {
                var stat = new Stat();
                Check(zoo_set2(_zh, path, data, data?.Length ?? -1, version, stat), path);
                return stat;
            });
        }

        public Task<ACLResult> getACLAsync(string path)
        {
            return Task.Run(() =>
            {
                var stat = new Stat();
                var acls = new NativeVector();
                Check(zoo_get_acl(_zh, path, ref acls, stat), path);
                var list = new List<ACL>();
                int size = Marshal.SizeOf(typeof(NativeAcl));
                for (int i = 0; i < acls.Count; i++)
                {
                    var acl = (NativeAcl)Marshal.PtrToStructure(acls.Data + i * size, typeof(NativeAcl));
                    list.Add(new ACL(acl.Perms, new Id(Marshal.PtrToStringAnsi(acl.Scheme), Marshal.PtrToStringAnsi(acl.Id))));
                }

                deallocate_ACL_vector(ref acls);
                return new ACLResult(list, stat);
            });
        }

        public Task<Stat> setACLAsync(string path, List<ACL> acl, int version)
        {
            return Task.Run(() =>
            {
                int size = Marshal.SizeOf(typeof(NativeAcl));
                var vector = new NativeVector { Count = acl.Count, Data = Marshal.AllocHGlobal(size * acl.Count) };
                var strings = new List<IntPtr>();
                try
                {
                    for (int i = 0; i < acl.Count; i++)
                    {
                        var native = new NativeAcl
                        {
                            Perms = acl[i].getPerms(),
                            Scheme = Marshal.StringToHGlobalAnsi(acl[i].getId().getScheme()),
                            Id = Marshal.StringToHGlobalAnsi(acl[i].getId().getId()),
                        };
                        strings.Add(native.Scheme);
                        strings.Add(native.Id);
                        Marshal.StructureToPtr(native, vector.Data + i * size, false);
                    }

                    Check(zoo_set_acl(_zh, path, version, ref vector), path);
                }
                finally
                {
                    strings.ForEach(Marshal.FreeHGlobal);
                    Marshal.FreeHGlobal(vector.Data);
                }

                // The C call returns no Stat, so the node's Stat is read after the change.
                var stat = new Stat();
                Check(zoo_exists(_zh, path, 0, stat), path);
                return stat;
            });
        }

        private static Task<T> Run<T>(string path, Watcher watcher, Func<WatcherFn, IntPtr, T> call)
        {
            return Task.Run(() =>
            {
                if (watcher == null)
                {
                    return call(null, IntPtr.Zero);
                }

                GCHandle handle = GCHandle.Alloc(watcher);
                try
                {
                    return call(WatchFn, GCHandle.ToIntPtr(handle));
                }
                catch (KeeperException)
                {
                    // A failed call sets no watch, so its handle is never called back.
                    handle.Free();
                    throw;
                }
            });
        }

        private static void Check(int rc, string path)
        {
            if (rc == 0)
            {
                return;
            }

            string message = Marshal.PtrToStringAnsi(zerror(rc)) + " for " + path;
            // Only code -102 maps to NoAuthException here, and every other failure is a plain
            // KeeperException, whereas ZooKeeperNetEx throws a matching subclass such as
            // NoNodeException.
            throw rc == -102 ? new KeeperException.NoAuthException(message) : new KeeperException(message);
        }

        // Watchers run on a pool thread, never on the C client's own thread, and what one throws
        // is logged: it never ends the process.
        private static void Fire(Watcher watcher, int type, int state, IntPtr path)
        {
            var keeperState = state is 3 or 5 or -112 or -113 ? (Watcher.Event.KeeperState)state : Watcher.Event.KeeperState.Disconnected;
            var @event = new WatchedEvent(keeperState, (Watcher.Event.EventType)type, Marshal.PtrToStringAnsi(path));
            // Each event here runs as its own task, so two events may reach watchers out of order,
            // whereas ZooKeeperNetEx delivers them one after another from a single event thread.
            Task.Run(() => watcher.process(@event)).ContinueWith(
                t => Console.Error.WriteLine("Watcher failed on " + @event + ": " + t.Exception.GetBaseException()),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    public class DataResult
    {
        public DataResult(byte[] data, Stat stat)
        {
            Data = data;
            Stat = stat;
        }

        public byte[] Data { get; }
        public Stat Stat { get; }
    }

    public class ChildrenResult
    {
        public ChildrenResult(List<string> children, Stat stat)
        {
            Children = children;
            Stat = stat;
        }

        public List<string> Children { get; }
        public Stat Stat { get; }
    }

    public class ACLResult
    {
        public ACLResult(List<ACL> acls, Stat stat)
        {
            Acls = acls;
            Stat = stat;
        }

        public List<ACL> Acls { get; }
        public Stat Stat { get; }
    }

    public abstract class Watcher
    {
        public abstract Task process(WatchedEvent @event);

        public static class Event
        {
            public enum KeeperState
            {
                Disconnected = 0,
                SyncConnected = 3,
                ConnectedReadOnly = 5,
                Expired = -112,
                /// <summary>
                /// AuthFailed takes the C client's value -113 here, while in ZooKeeperNetEx it is
                /// 4.
                /// </summary>
                AuthFailed = -113,
            }

            public enum EventType
            {
                None = -1,
                NodeCreated = 1,
                NodeDeleted = 2,
                NodeDataChanged = 3,
                NodeChildrenChanged = 4,
            }
        }
    }

    public class WatchedEvent
    {
        private readonly Watcher.Event.KeeperState _state;
        private readonly string _path;

        public WatchedEvent(Watcher.Event.KeeperState state, Watcher.Event.EventType type, string path)
        {
            _state = state;
            Type = type;
            _path = path;
        }

        public Watcher.Event.EventType Type { get; }

        public Watcher.Event.KeeperState getState()
        {
            return _state;
        }

        public string getPath()
        {
            return _path;
        }

        public override string ToString()
        {
            return "WatchedEvent state:" + _state + " type:" + Type + " path:" + _path;
        }
    }

    public class KeeperException : Exception
    {
        public KeeperException(string message) : base(message)
        {
        }

        public class NoAuthException : KeeperException
        {
            public NoAuthException(string message) : base(message)
            {
            }
        }
    }

    public static class ZooDefs
    {
        public static class Perms
        {
            public const int READ = 1;
            public const int WRITE = 2;
            public const int CREATE = 4;
            public const int DELETE = 8;
            public const int ADMIN = 16;
        }
    }
}
