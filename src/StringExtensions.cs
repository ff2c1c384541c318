/// <summary>
/// Returns true for null, empty or all-whitespace text, stopping at the first character that is not
/// whitespace.
/// </summary>
public static class StringExtensions {
    public static bool IsNullOrWhiteSpace(this string value) {
        if (value != null) {
            for (int i = 0; i < value.Length; i++) {
                if (!char.IsWhiteSpace(value[i])) {
                    return false;
                }
            }
        }
        return true;
    }
}
