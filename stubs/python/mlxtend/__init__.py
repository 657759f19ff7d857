# Stand-in for mlxtend (see README), which Debian does not serve: TransactionEncoder, apriori and
# association_rules, the part of it that MelvoVio calls.
