namespace Medium
{
    /// <summary>One engine action</summary>
    public class UnityAction
    {
        public string action { get; private set; }

        /// <summary>null: start the next action at once; false: wait for its success; true: go on once it started</summary>
        public bool? dontwait { get; set; }

        /// <summary>
        /// The constructor never sets null; that value is only reachable through the setter.
        /// </summary>
        public UnityAction(string action, bool dontwait)
        {
            this.action = action;
            this.dontwait = dontwait;
        }
    }
}
