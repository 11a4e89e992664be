using System;
using System.Text.RegularExpressions;

namespace MelbeTro.Domain.ValueObjects {
    public class Email {
        public const int EnderecoMaxLength = 254;
        public string Endereco { get; private set; }
        protected Email() { }
        /// <summary>
        /// Null or empty input is kept as given (the address is optional in most records); any
        /// other text is trimmed and must look like an e-mail address.
        /// </summary>
        public Email(string endereco) {
            if (!string.IsNullOrWhiteSpace(endereco)) {
                endereco = endereco.Trim();
                if (endereco.Length > EnderecoMaxLength || !Regex.IsMatch(endereco, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                    throw new ArgumentException("O e-mail informado (" + endereco + ") é inválido!");
            }
            Endereco = endereco;
        }
        public override string ToString() {
            return Endereco;
        }
    }
}
