/*
 * Adds entries to an archive at a destination path from bytes, text or a source file.
 */
using System;

namespace Ongaku.Data
{
	public interface IZipWriter
	{
		void AddBytes(String destinationPath, Byte[] data);
		void AddFile(String destinationPath, String sourcePath);
		void AddText(String destinationPath, String text);
	}
}
