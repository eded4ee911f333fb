using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using TORDABEX.Maps.Service.Models;

namespace TORDABEX.Maps.Service.Data;

/// <summary>
/// The maps database: maps with their items and drawings, the items with their types and icons,
/// the actions taken on items, and the Identity store of the users and roles.
/// </summary>
public class MapsContext : IdentityDbContext
{
    public MapsContext(DbContextOptions<MapsContext> options) : base(options)
    {
    }

    public DbSet<Map> Maps => Set<Map>();
    public DbSet<Item> Items => Set<Item>();
    public DbSet<ItemType> ItemTypes => Set<ItemType>();
    public DbSet<Icon> Icons => Set<Icon>();
    public DbSet<AlarmStatus> AlarmStatus => Set<AlarmStatus>();
    public DbSet<ActionEvent> ActionEvents => Set<ActionEvent>();

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);
        // A map's submaps point at it by ParentId; placements, drawings, statuses and menu items
        // belong to their map or type and go with it.
        builder.Entity<Map>().HasMany(x => x.Submaps).WithOne().HasForeignKey(x => x.ParentId);
        builder.Entity<Map>().HasMany(x => x.Items).WithOne().IsRequired();
        builder.Entity<Map>().HasMany(x => x.GeoJSON).WithOne().IsRequired();
        builder.Entity<ItemType>().HasMany(x => x.StatusList).WithOne().IsRequired();
        builder.Entity<ItemType>().HasMany(x => x.Menuitems).WithOne().IsRequired();
    }
}
