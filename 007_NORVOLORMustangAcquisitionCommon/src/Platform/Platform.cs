/*
 * Reports version details of the running process and can force a garbage collection to count
 * collections per generation. Each version getter computes its value on first read and caches it
 * in a static field. MonoVersion falls back to emptyVersion, which IsEmpty and IsMono test
 * against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Platform
{
	public static class Platform
	{
		/// <summary>
		/// Version() is 0.0, and Version's == compares values, so a parsed 0.0 would also count as
		/// empty.
		/// </summary>
		private static Version emptyVersion = new Version();
		private static Version executingAssemblyVersion;
		public static Version ExecutingAssemblyVersion
		{
			get
			{
				if (executingAssemblyVersion == null)
				{
					executingAssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
				}
				return executingAssemblyVersion;
			}
		}

		private static Version entryAssemblyVersion;
		public static Version EntryAssemblyVersion
		{
			get
			{
				if (entryAssemblyVersion == null)
				{
					// Throws if GetEntryAssembly returns null, which it does when the process has
					// no managed entry assembly.
					entryAssemblyVersion = Assembly.GetEntryAssembly().GetName().Version;
				}
				return entryAssemblyVersion;
			}
		}

		private static Version monoVersion;
		public static Version MonoVersion
		{
			get
			{
				if (monoVersion == null)
				{
					// The lookup by name finds a type only on Mono; elsewhere it is null, and the
					// empty version is cached so detection runs once.
					var type = Type.GetType("Mono.Runtime");
					if (type != null)
					{
						var monoDisplayName = type.GetMethod("GetDisplayName", BindingFlags.NonPublic | BindingFlags.Static);
						try
						{
							// Only the text before the first space is parsed; an invoke or parse
							// failure is swallowed and leaves the empty version.
							if (monoDisplayName != null)
								/*
								 * Output of Mono.RunTime.GetDisplayName()  as of Aug 2013
								 * 3.2.1 (tarball Thu Jul 25 09:52:46 EDT 2013)
								 */
								monoVersion = Version.Parse(monoDisplayName.Invoke(null, null).ToString().Split(new char[] { ' ' }, 2).FirstOrDefault());
						}
						catch { }
					}
				}
				if (monoVersion == null)
				{
					monoVersion = emptyVersion;
				}
				return monoVersion;
			}
		}

		public static bool IsEmpty(this Version version)
		{
			return version == emptyVersion;
		}

		public static bool IsMono
		{
			get
			{
				return !MonoVersion.IsEmpty();
			}
		}

		/// <summary>
		/// Returns, for each generation from 0 to MaxGeneration, how many collections were added
		/// around the forced GC.Collect; for example, counts 5,2,1 before and 6,3,2 after give
		/// 1,1,1.
		/// </summary>
		public static int[] DoGC()
		{
			var list = new List<int>();
			try
			{
				Console.WriteLine("GC.MaxGeneration: " + GC.MaxGeneration);
				for (int i = 0; i < GC.MaxGeneration + 1; i++)
				{
					list.Add(GC.CollectionCount(i));
				}
				GC.Collect();
				for (int i = 0; i < list.Count; i++)
				{
					list[i] = GC.CollectionCount(i) - list[i];
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Error e: " + e);
			}
			return list.ToArray();
		}
	}
}
