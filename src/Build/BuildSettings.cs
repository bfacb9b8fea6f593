namespace Build
{
    public class BuildSettings
    {
#if PRODUCTION_BUILD
        public const bool ProductionBuild = true;
#else
        public const bool ProductionBuild = false;
#endif

        public const int AppVersion = 10116;
    }
}
