public class Currencies
{
	public int Soft { get; set; }
	public int Hard { get; set; }

	public override string ToString() { return "Soft " + Soft + ", Hard " + Hard; }
}
