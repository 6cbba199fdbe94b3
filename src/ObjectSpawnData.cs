/// <summary>
/// Where the generator may put a collidable on the platform being laid: a bit per free slot.
/// </summary>
public class ObjectSpawnData
{
	public int slotPositions;

	public ObjectSpawnData(int slotPositions)
	{
		this.slotPositions = slotPositions;
	}
}
