/*
 * A money amount kept in Value as an integer count of the currency's smallest units, with
 * DecimalValue converting to and from a whole-unit decimal. EtherToWei and WeiToEther take their
 * scale factor from Features.GetCurrencyDecimals(Currency), so the constructor must supply
 * Features before any conversion. Sum and UpdateCurrencyDecimals work on GetBigIntegerValue, which
 * multiplies Value by the factor GetCurrencyDecimals returns when passed true as its second
 * argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Dahomey.Json.Attributes;
using System.Text.Json.Serialization;
using Welrodex.Model;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("MoneyProperty")]
    public class MoneyProperty : FloatProperty
    {
        [JsonIgnore]
        public Currency Currency { get; set; }

        /// <summary>
        /// This is the features supporting the field.
        /// </summary>
        /// <value>The features.</value>
        [JsonIgnore]
        public WorkflowFeatures Features { get; }

        public AddressProperty TokenAddress { get; set; }
        public override PropertyType Type => PropertyType.Money;

        public MoneyProperty(Currency currency,  WorkflowFeatures features)
        {
            Currency = currency;
            Features = features;
        }

        public override string DecimalValue
        {
            // A null Value reads as 0; a non-numeric Value makes BigInteger.Parse throw.
            get => WeiToEther(BigInteger.Parse(Value ?? 0.ToString())).ToString();
            // Unparseable text stores 0. If the factor were 100, "1.25" would become 1 * 100 +
            // 0.25 * 100 = 125.
            set => Value = EtherToWei(decimal.TryParse(value ?? 0.ToString(), out var ether) ? ether : decimal.Zero).ToString();
        }

        public BigInteger EtherToWei(decimal ether)
        {
            var decimals = Features.GetCurrencyDecimals(Currency);
            var etherBigInteger = new BigInteger(Math.Floor(ether));
            // The scaled fraction is truncated by the BigInteger conversion, so digits beyond the
            // scale are dropped: with a factor of 100, 0.129 becomes 12.
            var fractionBigInteger = new BigInteger((ether - Math.Floor(ether)) * (decimal)decimals);
            var amountInWei = etherBigInteger * decimals + fractionBigInteger;
            return amountInWei;
        }

        public decimal WeiToEther(BigInteger wei)
        {
            var decimalsBigInteger = Features.GetCurrencyDecimals(Currency);
            // Integer division and remainder split the amount: with a factor of 100, 125 gives 1
            // and 25, returned as 1 + 25/100 = 1.25.
            var etherBigInteger = wei / decimalsBigInteger;
            var fractionBigInteger = wei % decimalsBigInteger;

            decimal fractionDecimal = (decimal)fractionBigInteger;
            decimal etherDecimal = (decimal)etherBigInteger;
            return etherDecimal + fractionDecimal / (decimal)decimalsBigInteger;
        }

        private BigInteger GetBigIntegerValue()
        {
            var currencyDecimals = Features.GetCurrencyDecimals(Currency, true);
            // A null or unparseable Value counts as zero.
            return !BigInteger.TryParse(Value, out var valueBigInteger)
                ? BigInteger.Zero
                : BigInteger.Multiply(valueBigInteger, currencyDecimals);
        }

        public static string Sum(IEnumerable<MoneyProperty> moneys)
        {
            // Adds the scaled values as BigIntegers, so the total cannot overflow; an empty
            // sequence gives "0".
            var sumBigInteger = moneys.Aggregate(BigInteger.Zero,
                (intermediateSum, money) => BigInteger.Add(intermediateSum, money.GetBigIntegerValue()));
            return sumBigInteger.ToString();
        }

        public override void SetTypedValue(object value)
        {
            // Unlike the DecimalValue setter, this stores the input as a raw integer with no
            // scaling; a non-integer string such as "1.5" stores 0.
            Value = BigInteger.TryParse(value?.ToString() ?? 0.ToString(), out var bigint)
                ? bigint.ToString()
                : 0.ToString();
        }

        public void UpdateCurrencyDecimals(int decimals)
        {
            // When Currency is null the comparison is false and the method continues.
            if (Currency?.Decimals == decimals)
            {
                // No change.
                return;
            }
            // Read before Currency changes, so this factor reflects the old setting.
            var currencyDecimals = Features.GetCurrencyDecimals(Currency); // Current decimals
            // Rescales to the new number of decimals by multiplying by 10^decimals and dividing by
            // the current factor; integer division drops any remainder.
            var bigIntegerValue = (GetBigIntegerValue() * BigInteger.Pow(10, decimals)) / currencyDecimals;

            (Currency ??= new Currency()).Decimals = decimals; // Update decimals
            Value = bigIntegerValue.ToString(); // Update value
        }
    }
}
