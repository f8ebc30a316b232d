/*
 * An Inspector-set pair of a candy type and its float ratio, read-only from code.
 */
using System;
using UnityEngine;
[Serializable]
public struct CandyRatioData
{
	[SerializeField]
	private CandyType candyType;
	[SerializeField]
	private float ratio;
	public CandyType CandyType => candyType;
	public float Ratio => ratio;
}
