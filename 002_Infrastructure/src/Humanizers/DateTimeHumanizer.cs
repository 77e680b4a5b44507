/*
 * Turns a timestamp into relative text measured from the injected clock. Differences from zero up
 * to under one minute get a fixed resource phrase. All other differences go to Humanizer, which
 * compares the date's UTC form against the clock's time.
 */
using System;
using System.Globalization;
using Common.Helpers;
using Domain.Application.Humanizers;
using Humanizer;

namespace Infrastructure.Humanizers;

public class DateTimeHumanizer : IDateTimeHumanizer
{
    private readonly IClock clock;
    private readonly CultureInfo culture;
    
    public DateTimeHumanizer(CultureInfo culture, IClock clock)
    {
        this.clock = clock ?? throw new ArgumentNullException(nameof(clock));
        this.culture = culture ?? throw new ArgumentNullException(nameof(culture));
    }
    
    public string Humanize(DateTime dateTime)
    {
        var now = clock.Now;
        var timeSpan = now - dateTime;
        
        // For example, 30 seconds ago gives the phrase, while 10 seconds ahead gives negative
        // seconds and falls through to Humanizer.
        if (timeSpan.TotalMinutes < 1 && timeSpan.TotalSeconds >= 0)
            return Languages.Resources.FewMomentsAgo;
        
        return dateTime.ToUniversalTime().Humanize(utcDate: true, dateToCompareAgainst: now, culture: culture);
    }
}
