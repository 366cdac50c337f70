/*
 * Holds serializable client cache data: byte arrays for friends keyed by string, NPC data keyed by
 * int, and a stage index.
 */
using BPProtocol;
using System.Collections.Generic;

[System.Serializable]
public class ClientCashingData
{
	public Dictionary<string, byte[]>   FriendsInfoDict;
	public int							MapStageHalfIndex;
	public Dictionary<int, byte[]>      NPCDataDict;

	public ClientCashingData()
	{
		MapStageHalfIndex = 0;
		FriendsInfoDict = new Dictionary<string, byte[]>();
		NPCDataDict = new Dictionary<int, byte[]>();
	}
}
