/*
 * Adds nothing to OptionsIndicator; it only provides a separate component type.
 */
using UnityEngine;

public class LanguageIndicator : OptionsIndicator {
}
