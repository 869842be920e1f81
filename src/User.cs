/*
 * Sequential-layout structs that mirror native records. User and UserState are filled through out
 * parameters of NativeImporter getters, so their field order must match the native side.
 */
using System;
using System.Runtime.InteropServices;

namespace nuitrack
{
    [StructLayout(LayoutKind.Sequential)]
    public struct User
    {
        private Int32 id;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct UserState
    {
        private Int32 userID;
        private Int32 state;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct HandContent
    {
        private float x;
        private float y;
    }
}
