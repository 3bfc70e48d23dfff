/// <summary>
/// Granularity of text animation: whole text, per word, character or vertex.
/// </summary>
public enum TextMeshAnimator_IndependencyType { United, Word, Character, Vertex }
