// Stand-in for the Unity engine (UnityEngine): the editor attributes the game's scripts carry
// (ContextMenu, AddComponentMenu, ExecuteInEditMode, Range); they only label the code here.
using System;

namespace UnityEngine
{
	/// <summary>Adds the method to the component's context menu in the editor.</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public readonly string menuItem;
		public ContextMenu(string itemName) { menuItem = itemName; }
	}

	/// <summary>Places the script in the editor's Component menu.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public readonly string componentMenu;
		public AddComponentMenu(string menuName) { componentMenu = menuName; }
	}

	/// <summary>The script also runs in the editor's edit mode.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	/// <summary>Limits a number field to a range in the inspector.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min;
		public readonly float max;
		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}
}
