/*
 * Flag values for what happens after an instance is created, each with a display name; values can
 * be combined bitwise.
 */
using ModuleShared;
using System;

namespace InstanceManagerPlugin
{
	[Flags]
	public enum PostCreateActions
	{
		[EnumDisplayName("Do Nothing")]
		DoNothing = 0,
		[EnumDisplayName("Start Instance")]
		StartInstance = 1,
		[EnumDisplayName("Start Instance, Update Application")]
		StartAndUpdate = 2,
		[EnumDisplayName("Full Update and Startup")]
		FullStartup = StartInstance | StartAndUpdate,
		[EnumDisplayName("Do the tasks every time")]
		[IgnoreSetting]
		EveryTime = 16,
	}
}
