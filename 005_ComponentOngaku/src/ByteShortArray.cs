using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Component_Ongaku {
  /// <summary>
  /// Explicit layout places both array references at offset 0, so Bytes and Shorts point to the
  /// same byte array object. Shorts reads that memory as 16-bit values, which avoids copying.
  /// </summary>
  [StructLayout(LayoutKind.Explicit)]
  public struct ByteShortArray {
    [FieldOffset(0)] public readonly Byte[] Bytes;
    [FieldOffset(0)] public readonly Int16[] Shorts;

    public int BytesLength {
      get { return Bytes.Length; }
    }

    public int ShortsLength {
      // Derived from the byte count: 10 bytes give 5 shorts, and an odd count rounds down.
      get { return BytesLength / 2; }
    }

    public ByteShortArray(int bytesLength) : this() {
      Bytes = new Byte[bytesLength];
    }
  }
}
