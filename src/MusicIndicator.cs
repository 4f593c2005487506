/*
 * Music option indicator; all of its behavior comes from OptionsIndicator.
 */
using UnityEngine;

public class MusicIndicator : OptionsIndicator
{
}
