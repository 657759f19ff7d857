/*
 * Plain data holder for one bar: a name, a decimal value, a color, a title and a description.
 */
namespace TalroVia.Models.Dashboard
{
    public class DashboardBar
    {
        public string Name { get; set; }
        public decimal Value { get; set; }
        public string Color { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
