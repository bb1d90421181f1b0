using System.Collections.Generic;

namespace SpireDemo01.Model
{
    /// <summary>
    /// Pairs one Essential object with a list of BasicInfoDynamic answers; both start null.
    /// </summary>
    public class BasicInfoNewEntity
    {
        public Essential essential { get; set; }
        public List<BasicInfoDynamic> general { get; set; }
    }
}
