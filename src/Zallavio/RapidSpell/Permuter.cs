namespace Zallavio.RapidSpell
{
	/// <summary>
	/// Enumerates the orderings of the positions 1..n, in lexicographic order.
	/// </summary>
	internal class Permuter
	{
		private int n;
		private int numberOfPermutations = 1;

		public Permuter(int n)
		{
			this.n = n;
			for (int i = 2; i <= n; i++)
			{
				numberOfPermutations *= i;
			}
		}

		/// <summary>
		/// n factorial.
		/// </summary>
		public int GetNumberOfPermutations()
		{
			return numberOfPermutations;
		}

		/// <summary>
		/// The i-th ordering, read from i written in the factorial number system: for n = 3,
		/// 0 gives {1,2,3}, 1 gives {1,3,2} and 5 gives {3,2,1}.
		/// </summary>
		public int[] GetPermutation(int i)
		{
			System.Collections.ArrayList positions = new System.Collections.ArrayList(n);
			for (int p = 1; p <= n; p++)
			{
				positions.Add(p);
			}
			int[] permutation = new int[n];
			int block = numberOfPermutations;
			for (int j = 0; j < n; j++)
			{
				block /= (n - j);
				permutation[j] = (int)positions[i / block];
				positions.RemoveAt(i / block);
				i %= block;
			}
			return permutation;
		}
	}
}
