/*
 * A singleton generator of fake sample values built on Bogus. One English Faker and one zh_CN
 * Faker live for the whole service lifetime. Every method first checks the IsEmpty option and,
 * when it is set, returns an empty string or null instead of generated data.
 */
using Bogus;
using Bogus.DataSets;
using Microsoft.Extensions.Options;
using System;
using Volo.Abp.DependencyInjection;

namespace Oblalix.Web.Common;

public class FakeHelper : IFakeHelper, ISingletonDependency
{
    private readonly FakeHelperOptions _options;
    private readonly Faker _enFaker = new("en");
    private readonly Faker _cnFaker = new("zh_CN");

    public FakeHelper(IOptions<FakeHelperOptions> options)
    {
        _options = options.Value;
    }

    public string UserName()
    {
        if (_options.IsEmpty)
        {
            return string.Empty;
        }

        return _enFaker.Lorem.Word();
    }

    public string Email()
    {
        if (_options.IsEmpty)
        {
            return string.Empty;
        }
        
        // Bogus replaces each '#' with a random digit and keeps the other characters. The
        // resulting 11-digit string becomes the local part of the mail address.
        var phone = _enFaker.Phone.PhoneNumber("168####1985");
        return $"{phone}@139.com";
    }

    public string Password()
    {
        if (_options.IsEmpty)
        {
            return string.Empty;
        }
        
        // Produces a 10-character, non-memorable password. A '@' and a number from 1000 to 9999
        // inclusive are then appended.
        var password = _enFaker.Internet.Password(10,false,"\\w","");
        var number = _enFaker.Random.Number(1000,9999);
        return  $"{password}@{number}";
    }

    public string FullName()
    {
        if (_options.IsEmpty)
        {
            return string.Empty;
        }
        
        // Surname first, then given name.
        var lastName = _cnFaker.Name.LastName();
        var firstName = _cnFaker.Name.FirstName();
        return $"{lastName}{firstName}";
    }

    public string PhoneNumber()
    {
        if (_options.IsEmpty)
        {
            return string.Empty;
        }

        return _enFaker.Phone.PhoneNumber("185########");
    }

    public DateTime? DateRecent()
    {
        if (_options.IsEmpty)
        {
            return null;
        }

        return _enFaker.Date.Recent();
    }

    public string WordEN()
    {
        if (_options.IsEmpty)
        {
            return string.Empty;
        }

        return _enFaker.Lorem.Word();
    }
    
    public string WordCN()
    {
        if (_options.IsEmpty)
        {
            return string.Empty;
        }

        // Given name first, then surname, the reverse of FullName.
        var firstName = _cnFaker.Name.FirstName();
        var lastName = _cnFaker.Name.LastName();
        return $"{firstName}{lastName}";
    }
    
    /// <summary>
    /// Both bounds are inclusive, so the defaults yield 101 through 8001.
    /// </summary>
    public int?Number(int min=101, int max=8001)
    {
        if (_options.IsEmpty)
        {
            return null;
        }
        return _enFaker.Random.Number(min, max);
    }
}
