/*
 * Helpers that report a directory's file list or a file's length through callbacks. Both run
 * synchronously and call OnComplete before returning. Any exception, including one thrown by
 * OnComplete, is logged and then passed to OnError when it is non-null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LanmeTia;
using System;
using System.IO;

namespace LanmeTia.IO
{
	public static class FileUtil
	{
		public static void GetFilesAsync(string fileName, Action<IEnumerable<string>> OnComplete, Action<Exception> OnError)
		{
			try
			{
				string[] files = System.IO.Directory.GetFiles(fileName);
				OnComplete(files);
			}
			catch(Exception e)
			{
				Debug.LogException(e);
				if(OnError != null)
					OnError(e);
			}
		}

		public static void GetSizeAsync(string fileName, Action<ulong> OnComplete, Action<Exception> OnError)
		{
			try
			{
				FileInfo info = new FileInfo(fileName);
				OnComplete((ulong)info.Length);
			}
			catch(Exception e)
			{
				Debug.LogException(e);
				if(OnError != null)
					OnError(e);
			}
		}
	}
}
