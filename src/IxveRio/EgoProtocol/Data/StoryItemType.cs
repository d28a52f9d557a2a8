/*
 * Tells story items apart; SetStageCleared marks only Log items seen.
 */
namespace IxveRio.EgoProtocol.Data
{
	public enum StoryItemType
	{
		Message,
		Log
	}
}
