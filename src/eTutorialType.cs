public enum eTutorialType
{
	NULL,
	// The sections, in the order of PopupContinue.eTutorialState's hints.
	TUTORIAL_MOVE,
	TUTORIAL_JUMP,
	TUTORIAL_SLIDE,
	GOOD_LUCK
}
