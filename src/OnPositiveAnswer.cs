/// <summary>
/// Parameterless callback types, one for a yes answer and one for a no answer.
/// </summary>
public delegate void OnPositiveAnswer();

public delegate void OnNegativeAnswer();
