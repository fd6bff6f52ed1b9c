using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace WeldaZa
{
    // kernel32 bildirimleri ve imza kontrolü
    internal static class Native
    {
        /// <summary>
        /// The field order and sizes must match the Win32 layout. IntPtr keeps the pointer-sized
        /// fields correct in both 32-bit and 64-bit processes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MBI // MEMORY_BASIC_INFORMATION
        {
            public IntPtr BaseAddress;
            public IntPtr AllocationBase;
            public uint AllocationProtect;
            public IntPtr RegionSize;
            public uint State;
            public uint Protect;
            public uint Type;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint QueryDosDevice(string deviceName, StringBuilder targetPath, int max);

        /// <summary>
        /// The 64-bit tick count does not wrap around the way the 32-bit count does.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern ulong GetTickCount64();

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr OpenProcess(int access, bool inherit, int pid);

        /// <summary>
        /// size goes in as the buffer capacity in characters and comes back as the length written.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool QueryFullProcessImageName(IntPtr process, int flags, StringBuilder name, ref int size);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr VirtualQueryEx(IntPtr process, IntPtr address, out MBI info, IntPtr length);

        /// <summary>
        /// read reports how many bytes were actually copied, which can be fewer than size.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ReadProcessMemory(IntPtr process, IntPtr address, byte[] buffer, IntPtr size, out IntPtr read);

        // Authenticode imzası var mı; her hatada false
        public static bool IsSigned(string path)
        {
            // Any exception, including one for an unsigned file, gives false.
            try { return X509Certificate.CreateFromSignedFile(path) != null; }
            catch { return false; }
        }
    }
}
