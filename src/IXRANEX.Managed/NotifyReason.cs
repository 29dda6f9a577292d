namespace IXRANEX.Managed
{
	/// <summary>
	/// Reason carried by a link notification. Spellings used by different files for the same event share one value.
	/// </summary>
	public enum NotifyReason
	{
		// the one reason a link delivers when its target is destroyed
		LinkedObjectRemoving = 1,
		Destroy = LinkedObjectRemoving,
		Destroyed = LinkedObjectRemoving,
		DestroyingObject = LinkedObjectRemoving,

		// parent body re-translated / one topology item replaced
		TRANSLATED = 2,
		Validity = TRANSLATED,

		// body or topology item destroyed
		DESTROYED = 3,
		KillValidity = DESTROYED,
		Destruction = DESTROYED,

		// raised by a set after it changed
		MODIFIED = 4,
		Set = MODIFIED,

		// collect sub-entities and relations
		GetRelationInfo = 5,
		GET_RELATIONINFO = GetRelationInfo,

		// parent body event that only re-raises MODIFIED
		RETRANSLATING = 6,
		Unit = RETRANSLATING,

		// rename
		NameChanged = 7,
		RENAMED = NameChanged,
		Name = NameChanged,
		RenameName = NameChanged,

		// child added to / destroyed in a named-object dictionary
		AddChild = 8,
		ReorderChild = AddChild,
		DestroyChild = 9,
		ObjectDestroy = DestroyChild,

		// reference replaced or deleted
		DeleteEntity = 10,
		DeleteObject = DeleteEntity,

		AfterSet = 11,
		BeforeTransform = 12,
		ConnectState = 13,
		Creation = 14,
		DimensionChanged = 15,
		EntityAttributeChanged = 16,
		Geometry = 17,
		Mass = 18,
		MassPropertyChanged = 19,
		ModelLinkRelated = 20,
		ParentChanged = 21,
		PropertyUpdated = 22,
		ProvideNavigatorInformation = 23,
		RecalcMassProp = 24,
		Redraw = 25,
		RemoveNavigator = 26,
		Renewal = 27,
		Shown = 28,
		Transform = 29,
		Transformed = 30,
		Undo = 31,
		UpdateFacet = 32,
		UpdateNavigator = 33,
		UpdateView = 34,
		UserDefined = 35,
	}
}
