/*
 * Maps the domain entities to PostgreSQL tables through EF Core. ConfigureConventions applies to
 * every DateTime and string property, and then OnModelCreating sets each entity's key and
 * relationships. A relationship with a navigation on the dependent side names it; the others use
 * HasOne<T>(), which makes the foreign key with no navigation property. Every WithMany() is left
 * empty, so the only principal-side collections are InternalAccount's roles and System's settings,
 * declared with HasMany.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using SystemManagement.Domain.Entities;
using SystemEntity = SystemManagement.Domain.Entities.System;

namespace SystemManagement.Infrastructure.Contexts;

/// <summary>
/// The program's database on PostgreSQL. The foreign key names don't follow EF conventions, so
/// every relationship is configured here.
/// </summary>
public class SystemManagementContext : DbContext
{
    /// <summary>
    /// The provider and connection come from the options passed in; the class does not override
    /// OnConfiguring.
    /// </summary>
    public SystemManagementContext(DbContextOptions<SystemManagementContext> options) : base(options)
    {
    }

    /// <summary>
    /// Each set is an expression-bodied Set&lt;T&gt;() call, so it is never null and needs no
    /// setter for EF to fill.
    /// </summary>
    public DbSet<AccountOrg> AccountOrgs => Set<AccountOrg>();
    public DbSet<InternalAccount> InternalAccounts => Set<InternalAccount>();
    public DbSet<InternalAccountRole> InternalAccountRoles => Set<InternalAccountRole>();
    public DbSet<InternalAccountSystemSetting> InternalAccountSystemSettings => Set<InternalAccountSystemSetting>();
    public DbSet<PublicAccount> PublicAccounts => Set<PublicAccount>();
    public DbSet<PublicAccountSystemSetting> PublicAccountSystemSettings => Set<PublicAccountSystemSetting>();
    public DbSet<StubNorbeNorBallotData> StubNorbeNorBallotData => Set<StubNorbeNorBallotData>();
    public DbSet<StubNorbeNorElection> StubNorbeNorElections => Set<StubNorbeNorElection>();
    public DbSet<StubNorbeNorRegistrant> StubNorbeNorRegistrants => Set<StubNorbeNorRegistrant>();
    public DbSet<StubNorbeNorVoterAlert> StubNorbeNorVoterAlerts => Set<StubNorbeNorVoterAlert>();
    /// <summary>
    /// Uses the SystemEntity alias from the usings, because a bare System here would resolve to the
    /// namespace.
    /// </summary>
    public DbSet<SystemEntity> Systems => Set<SystemEntity>();
    public DbSet<SystemMenuItem> SystemMenuItems => Set<SystemMenuItem>();
    public DbSet<SystemPermission> SystemPermissions => Set<SystemPermission>();
    public DbSet<SystemPublicAccountSetting> SystemPublicAccountSettings => Set<SystemPublicAccountSetting>();
    public DbSet<SystemRole> SystemRoles => Set<SystemRole>();
    public DbSet<SystemRolePermission> SystemRolePermissions => Set<SystemRolePermission>();
    public DbSet<SystemSetting> SystemSettings => Set<SystemSetting>();
    public DbSet<SystemTracking> SystemTrackings => Set<SystemTracking>();
    public DbSet<SystemValue> SystemValues => Set<SystemValue>();
    public DbSet<SystemValueCategory> SystemValueCategories => Set<SystemValueCategory>();
    public DbSet<SystemValueType> SystemValueTypes => Set<SystemValueType>();

    /// <summary>
    /// Columns are timestamptz, which takes only UTC; a date without a kind (as the client sends
    /// it) is stored as UTC. Text columns are citext, so comparisons, searches and sorts ignore
    /// case, as the specifications expect of the database collation.
    /// </summary>
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // Every DateTime property goes through UtcConverter before it is written.
        configurationBuilder.Properties<DateTime>().HaveConversion<UtcConverter>();
        // citext columns only work once the extension is enabled in OnModelCreating.
        configurationBuilder.Properties<string>().HaveColumnType("citext");
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Makes migrations create the citext extension that the column type from
        // ConfigureConventions relies on; without it, the citext columns could not be created.
        modelBuilder.HasPostgresExtension("citext");
        // AccountOrg needs only its key, because InternalAccount and PublicAccount hold the
        // foreign keys that point to it.
        modelBuilder.Entity<AccountOrg>().HasKey(e => e.AccountOrgId);

        modelBuilder.Entity<InternalAccount>(e =>
        {
            e.HasKey(x => x.InternalAccountId);
            // A new account without MFA stores false, which sorts below true as the list expects.
            e.Property(x => x.IsMfaEnabled).HasDefaultValue(false);
            // Each staff account has exactly one organization, because its int key cannot be null.
            e.HasOne(x => x.FkInternalAccountAccountOrg).WithMany().HasForeignKey(x => x.FkInternalAccountAccountOrgId);
            // InternalAccountRole has no navigation back to the account, so WithOne() takes no
            // argument.
            e.HasMany(x => x.InternalAccountRoles).WithOne().HasForeignKey(x => x.FkInternalAccountRoleInternalAccountId);
        });

        modelBuilder.Entity<InternalAccountRole>(e =>
        {
            e.HasKey(x => x.InternalAccountRoleId);
            // Each role assignment points to a SystemRole, and that role can be loaded through the
            // FkInternalAccountRoleSystemRole navigation.
            e.HasOne(x => x.FkInternalAccountRoleSystemRole).WithMany().HasForeignKey(x => x.FkInternalAccountRoleSystemRoleId);
        });

        modelBuilder.Entity<InternalAccountSystemSetting>(e =>
        {
            e.HasKey(x => x.InternalAccountSystemSettingId);
            // No navigation to System is declared, so the system is reached only through the key
            // value.
            e.HasOne<SystemEntity>().WithMany().HasForeignKey(x => x.FkInternalAccountSystemSettingSystemId);
            // The value type can be loaded through its navigation; the system can only be found by
            // its id.
            e.HasOne(x => x.FkInternalAccountSystemSettingSystemValueType).WithMany().HasForeignKey(x => x.FkInternalAccountSystemSettingSystemValueTypeId);
        });

        modelBuilder.Entity<PublicAccount>(e =>
        {
            e.HasKey(x => x.PublicAccountId);
            // HasOne<AccountOrg>() gives a foreign key with no navigation property, so the
            // organization has to be loaded separately by its id.
            e.HasOne<AccountOrg>().WithMany().HasForeignKey(x => x.FkPublicAccountAccountOrgId);
        });

        modelBuilder.Entity<PublicAccountSystemSetting>(e =>
        {
            e.HasKey(x => x.PublicAccountSystemSettingId);
            e.HasOne<SystemEntity>().WithMany().HasForeignKey(x => x.FkPublicAccountSystemSettingSystemId);
            e.HasOne(x => x.FkPublicAccountSystemSettingSystemValueType).WithMany().HasForeignKey(x => x.FkPublicAccountSystemSettingSystemValueTypeId);
        });

        modelBuilder.Entity<StubNorbeNorRegistrant>(e =>
        {
            e.HasKey(x => x.StubNorbeNorRegistrantId);
            // LastFirstMiddle has no column, so it cannot appear in a query that EF translates to
            // SQL and can only be used after rows are loaded.
            e.Ignore(x => x.LastFirstMiddle);
        });

        modelBuilder.Entity<StubNorbeNorElection>().HasKey(e => e.StubNorbeNorElectionId);

        // The ballot row holds the registrant's key (StubNorbeNorRegistrantId), as the ballots page
        // filters and fills it; the registrant number stays an ordinary, editable column.
        modelBuilder.Entity<StubNorbeNorBallotData>(e =>
        {
            e.HasKey(x => x.StubNorbeNorBallotDataId);
            // Both links have navigations on the ballot row, so a ballot can include its election
            // and its registrant.
            e.HasOne(x => x.FkStubNorbeNorBallotDataStubNorbeNorElection).WithMany().HasForeignKey(x => x.FkStubNorbeNorBallotDataStubNorbeNorElectionId);
            e.HasOne(x => x.FkStubNorbeNorBallotDataRegistrant).WithMany().HasForeignKey(x => x.FkStubNorbeNorBallotDataRegistrantId);
        });

        modelBuilder.Entity<StubNorbeNorVoterAlert>(e =>
        {
            e.HasKey(x => x.StubNorbeNorVoterAlertId);
            // An alert reaches its registrant and its county through navigations on the alert
            // itself.
            e.HasOne(x => x.FkStubNorbeNorRegistrantRegistrant).WithMany().HasForeignKey(x => x.FkStubNorbeNorRegistrantRegistrantId);
            e.HasOne(x => x.FkAccountOrgCounty).WithMany().HasForeignKey(x => x.FkAccountOrgCountyId);
        });

        modelBuilder.Entity<SystemEntity>(e =>
        {
            e.HasKey(x => x.SystemId);
            // A system's settings load through its SystemSetting collection; SystemSetting has no
            // navigation back.
            e.HasMany(x => x.SystemSetting).WithOne().HasForeignKey(x => x.FkSystemSettingSystemId);
        });

        modelBuilder.Entity<SystemSetting>().HasKey(e => e.SystemSettingId);

        modelBuilder.Entity<SystemMenuItem>(e =>
        {
            e.HasKey(x => x.SystemMenuItemId);
            e.HasOne<SystemEntity>().WithMany().HasForeignKey(x => x.FkSystemMenuItemSystemId);
            // Menu items form a tree through a parent key on the same table; the parent is
            // reachable from the child, but WithMany() gives parents no child collection, so
            // children are found by querying the parent key.
            e.HasOne(x => x.FkSystemMenuItemSystemMenuItemIdParentNavigation).WithMany().HasForeignKey(x => x.FkSystemMenuItemSystemMenuItemIdParent);
            // Links a menu item to its permission through the FkSystemMenuItemSystemPermission
            // navigation.
            e.HasOne(x => x.FkSystemMenuItemSystemPermission).WithMany().HasForeignKey(x => x.FkSystemMenuItemSystemPermissionId);
        });

        modelBuilder.Entity<SystemPermission>(e =>
        {
            e.HasKey(x => x.SystemPermissionId);
            e.HasOne<SystemEntity>().WithMany().HasForeignKey(x => x.FkSystemPermissionSystemId);
        });

        modelBuilder.Entity<SystemPublicAccountSetting>(e =>
        {
            e.HasKey(x => x.SystemPublicAccountSettingId);
            e.HasOne(x => x.FkSystemPublicAccountSettingPublicAccountSystemSetting).WithMany().HasForeignKey(x => x.FkSystemPublicAccountSettingPublicAccountSystemSettingId);
            // Links one public account to one PublicAccountSystemSetting; only the setting side
            // has a navigation.
            e.HasOne<PublicAccount>().WithMany().HasForeignKey(x => x.FkSystemPublicAccountSettingPublicAccountId);
        });

        modelBuilder.Entity<SystemRole>(e =>
        {
            e.HasKey(x => x.SystemRoleId);
            e.HasOne<SystemEntity>().WithMany().HasForeignKey(x => x.FkSystemRoleSystemId);
        });

        modelBuilder.Entity<SystemRolePermission>(e =>
        {
            e.HasKey(x => x.SystemRolePermissionId);
            // The role-permission join is an entity with its own key, and both sides are reached
            // only by id.
            e.HasOne<SystemRole>().WithMany().HasForeignKey(x => x.FkSystemRolePermissionSystemRoleId);
            e.HasOne<SystemPermission>().WithMany().HasForeignKey(x => x.FkSystemRolePermissionSystemPermissionId);
        });

        modelBuilder.Entity<SystemTracking>(e =>
        {
            e.HasKey(x => x.SystemTrackingId);
            // Tracking rows hold keys to both account kinds and have no navigation to either.
            e.HasOne<InternalAccount>().WithMany().HasForeignKey(x => x.FkSystemTrackingInternalAccountId);
            e.HasOne<PublicAccount>().WithMany().HasForeignKey(x => x.FkSystemTrackingPublicAccountId);
        });

        modelBuilder.Entity<SystemValue>(e =>
        {
            e.HasKey(x => x.SystemValueId);
            // A value belongs to its category only through the category key.
            e.HasOne<SystemValueCategory>().WithMany().HasForeignKey(x => x.FkSystemValueSystemValueCategoryId);
        });

        modelBuilder.Entity<SystemValueCategory>(e =>
        {
            e.HasKey(x => x.SystemValueCategoryId);
            e.HasOne<SystemEntity>().WithMany().HasForeignKey(x => x.FkSystemValueCategorySystemId);
            // A category is tied to a System by id and to a SystemValueType through its
            // navigation.
            e.HasOne(x => x.FkSystemValueCategorySystemValueType).WithMany().HasForeignKey(x => x.FkSystemValueCategorySystemValueTypeId);
        });

        modelBuilder.Entity<SystemValueType>().HasKey(e => e.SystemValueTypeId);
    }

    /// <summary>
    /// Converts only on the way to the database; the read side, v =&gt; v, returns the stored value
    /// unchanged.
    /// </summary>
    private class UtcConverter : ValueConverter<DateTime, DateTime>
    {
        /// <summary>
        /// Utc values pass through unchanged. Local values are shifted by the machine's offset, so
        /// 14:00 Local at UTC+2 becomes 12:00 Utc. Unspecified values keep their clock time and are
        /// only relabeled Utc, so 14:00 stays 14:00.
        /// </summary>
        public UtcConverter() : base(
            v => v.Kind == DateTimeKind.Utc ? v : v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : DateTime.SpecifyKind(v, DateTimeKind.Utc),
            v => v)
        {
        }
    }
}
