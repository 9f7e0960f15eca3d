// Missing game type, written from its callers: a component whose text a TooltipTrigger shows.
public interface ITooltipValue
{
    string TooltipStringValue { get; set; }
}
