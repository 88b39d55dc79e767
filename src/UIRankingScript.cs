/*
 * Holds an inspector-assigned list of SubRank entries and has no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

using NorriLix;

using Parse;

public class UIRankingScript : MonoBehaviour {
	public List<SubRank> listSubRank;


}
