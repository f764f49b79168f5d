/*
 * Defines a closed set of product identities. The private constructor limits instances to these
 * three, which are compared by reference.
 */
namespace Minotec.BenchmarkUtility
{
	public class Product
	{
		private readonly string Name;

		private Product(string name)
		{
			Name = name;
		}

		public static readonly Product DMark = new Product("3DMark");
		public static readonly Product PCMark8 = new Product("PCMark8");
		public static readonly Product PCMark8x = new Product("PCMark8.x");
	}
}
