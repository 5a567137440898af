namespace InTouch.App.Properties;

/// <summary>
/// Specifies the condition type which is checked by an assertion method defined with <see cref="AssertionMethodAttribute"/>.
/// </summary>
public enum AssertionConditionType
{
    /// <summary>
    /// Specifies that the method is used to check whether its parameter is <see langword="true"/>.
    /// </summary>
    IS_TRUE,

    /// <summary>
    /// Specifies that the method is used to check whether its parameter is <see langword="false"/>.
    /// </summary>
    IS_FALSE,

    /// <summary>
    /// Specifies that the method is used to check whether its parameter is <see langword="null"/>.
    /// </summary>
    IS_NULL,

    /// <summary>
    /// Specifies that the method is used to check whether its parameter is not <see langword="null"/>.
    /// </summary>
    IS_NOT_NULL
}
