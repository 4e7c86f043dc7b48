namespace YOWAPP_Mobile
{
	public enum Fidelity
	{
		Low,
		High
	}

	/// <summary>
	/// How detailed the art is: high unless the device asks for low.
	/// </summary>
	public class FidelityManager
	{
		public Fidelity fidelity = Fidelity.High;
	}
}
