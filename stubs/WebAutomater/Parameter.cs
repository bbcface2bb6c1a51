// Stand-in for the web-site automation library, which only steers a browser on an agency's site:
// a parameter that a web-automation script declares.
namespace Syvetix.WebAutomater
{
    /// <summary>
    /// A script parameter: its variable (e.g. "@User"), the description shown to the user and a
    /// value for test runs. Two parameters are equal when their variables are, which is how the
    /// program finds a script's parameter among those it already has values for.
    /// </summary>
    public class Parameter
    {
        private readonly string variable;
        private readonly string description;
        private readonly string testValue;

        public Parameter(string variable, string description, string testValue)
        {
            this.variable = variable;
            this.description = description;
            this.testValue = testValue;
        }

        public string Variable
        {
            get { return this.variable; }
        }

        public string Description
        {
            get { return this.description; }
        }

        public string TestValue
        {
            get { return this.testValue; }
        }

        public override bool Equals(object obj)
        {
            Parameter other = obj as Parameter;
            return other != null && other.variable == this.variable;
        }

        public override int GetHashCode()
        {
            return this.variable == null ? 0 : this.variable.GetHashCode();
        }
    }
}
