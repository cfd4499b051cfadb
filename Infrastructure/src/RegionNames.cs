namespace Infrastructure
{
    public static class RegionNames
    {
        // The shell's tree, where each module puts its NavigationView.
        public const string NavigationRegion = "NavigationRegion";

        // The shell's content area, where the selected module's HomeView is shown.
        public const string MainRegion = "MainRegion";
    }
}
