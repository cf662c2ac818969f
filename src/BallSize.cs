namespace SoundBox {

	/// <summary>
	/// Ball colours, smallest to largest; the value indexes the ball's radii, meshes and notes.
	/// </summary>
	public enum BallSize {
		Green,
		Brown,
		Orange,
		Red,
		Pink
	}

} // namespace SoundBox
