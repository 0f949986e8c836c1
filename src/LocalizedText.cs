/*
 * A UI Text component with no members of its own; it behaves exactly as Text.
 */
using UnityEngine.UI;

public class LocalizedText : Text { }
