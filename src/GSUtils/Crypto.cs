using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace Syvetix.GSUtils
{
	/// <summary>
	/// Compression (GZip) of the files that are uploaded or kept for history, zip archives, and
	/// the DES format of merged (.mgd) files, which is the one the Editor reads and writes.
	/// </summary>
	public static class Crypto
	{
		/// <summary>
		/// Files longer than this are kept plain in the merged-file format.
		/// </summary>
		private const long MaxEncryptedLength = 30000000;

		/// <summary>
		/// Writes the GZip-compressed contents of sourceFile to destFile.
		/// </summary>
		public static void Compress(string sourceFile, string destFile)
		{
			File.WriteAllBytes(destFile, CompressFileToBytes(sourceFile));
		}

		/// <summary>
		/// The GZip-compressed contents of the file.
		/// </summary>
		public static byte[] CompressFileToBytes(string file)
		{
			return CompressToBytes(File.ReadAllBytes(file));
		}

		/// <summary>
		/// The GZip-compressed data.
		/// </summary>
		public static byte[] CompressToBytes(byte[] data)
		{
			using (MemoryStream compressed = new MemoryStream())
			{
				using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Compress))
				{
					gzip.Write(data, 0, data.Length);
				}
				return compressed.ToArray();
			}
		}

		/// <summary>
		/// The data of a file written by CompressToBytes. originalLength is the number of bytes at
		/// the end of the result that follow the original data; GZip gives back exactly the
		/// original data, so it is 0.
		/// </summary>
		public static byte[] DecompressToBytes(string file, out int originalLength)
		{
			using (FileStream input = new FileStream(file, FileMode.Open, FileAccess.Read))
			using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
			using (MemoryStream data = new MemoryStream())
			{
				gzip.CopyTo(data);
				originalLength = 0;
				return data.ToArray();
			}
		}

		/// <summary>
		/// Writes a zip archive at zipFile holding sourceFile under its own name, replacing any
		/// file already there. Archives are not encrypted: a password is not supported.
		/// </summary>
		public static void ZipFile(string sourceFile, string zipFile, string password = null)
		{
			if (password != null)
			{
				throw new NotSupportedException("Password-protected zip archives are not supported.");
			}

			using (FileStream output = new FileStream(zipFile, FileMode.Create))
			using (ZipArchive archive = new ZipArchive(output, ZipArchiveMode.Create))
			using (Stream entry = archive.CreateEntry(Path.GetFileName(sourceFile)).Open())
			using (FileStream input = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
			{
				input.CopyTo(entry);
			}
		}

		/// <summary>
		/// Decrypts a merged file into outFile: DES-CBC with the first 8 characters of key as the
		/// key and the next 8 as the IV. A file longer than 30,000,000 bytes was never encrypted
		/// and is moved to outFile as it is.
		/// </summary>
		public static void Decrypt64(string inFile, string key, string outFile)
		{
			if (new FileInfo(inFile).Length > MaxEncryptedLength)
			{
				if (File.Exists(outFile))
				{
					File.Delete(outFile);
				}
				File.Move(inFile, outFile);
				return;
			}

			using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
			using (FileStream input = new FileStream(inFile, FileMode.Open, FileAccess.Read))
			using (CryptoStream plain = new CryptoStream(input, des.CreateDecryptor(KeyPart(key, 0), KeyPart(key, 8)), CryptoStreamMode.Read))
			using (FileStream output = new FileStream(outFile, FileMode.Create))
			{
				plain.CopyTo(output);
			}
		}

		/// <summary>
		/// The merged file encrypted as Decrypt64 reads it; a file longer than 30,000,000 bytes
		/// is given back plain.
		/// </summary>
		public static byte[] Encrypt64(string inFile, string key)
		{
			byte[] data = File.ReadAllBytes(inFile);
			if (data.Length > MaxEncryptedLength)
			{
				return data;
			}

			using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
			using (MemoryStream encrypted = new MemoryStream())
			{
				using (CryptoStream s = new CryptoStream(encrypted, des.CreateEncryptor(KeyPart(key, 0), KeyPart(key, 8)), CryptoStreamMode.Write))
				{
					s.Write(data, 0, data.Length);
				}
				return encrypted.ToArray();
			}
		}

		/// <summary>
		/// 8 ASCII characters of the key string from start: the DES key at 0, the IV at 8.
		/// </summary>
		private static byte[] KeyPart(string key, int start)
		{
			return Encoding.ASCII.GetBytes(key.Substring(start, 8));
		}
	}
}
