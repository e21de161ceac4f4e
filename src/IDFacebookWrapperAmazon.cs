/// <summary>
/// Uses the base wrapper's behaviour unchanged.
/// </summary>
public class IDFacebookWrapperAmazon : IDFacebookWrapper
{
}
