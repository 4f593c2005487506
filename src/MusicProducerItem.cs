/*
 * Serializable pairing of a lookup key with the clip MusicProducer plays for it.
 */
using UnityEngine;
using System;

[Serializable]
public class MusicProducerItem
{
	public string key;
	public AudioClip musicClip;
}
