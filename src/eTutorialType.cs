public enum eTutorialType
{
	NULL,
	GOOD_LUCK
}
