// Stand-in for the outside library BaseLibS.Api: an activity listed under a menu heading.
namespace BaseLibS.Api {
    public interface IActivityWithHeading : IActivity {
        /// <summary>
        /// The menu heading; null or empty for none.
        /// </summary>
        string Heading { get; }
    }
}
