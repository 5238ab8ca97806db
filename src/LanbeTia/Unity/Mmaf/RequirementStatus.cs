namespace LanbeTia.Unity.Mmaf
{
	public class RequirementStatus
	{
		/// <summary>
		/// A met or unmet check with no amount: the count is 1 when met and 0 otherwise.
		/// </summary>
		public RequirementStatus(bool success) : this(success, success ? 1d : 0d)
		{
		}

		/// <summary>
		/// Leaves Set false; the base location check uses this form.
		/// </summary>
		public RequirementStatus(bool success, double count)
		{
			this.Success = success;
			this.Count = count;
			this.Set = false;
		}

		public RequirementStatus(bool success, double count, bool set)
		{
			this.Success = success;
			this.Count = count;
			this.Set = set;
		}

		public bool Success { get; set; }

		public double Count { get; set; }

		public bool Set { get; set; }
	}
}
