# Stand-in for mlxtend.preprocessing (see ../__init__.py): one-hot coding of transactions.
import numpy as np


class TransactionEncoder:
    def fit(self, transactions):
        self.columns_ = sorted({item for transaction in transactions for item in transaction})
        self.columns_mapping_ = {item: i for i, item in enumerate(self.columns_)}
        return self

    def transform(self, transactions):
        transactions = list(transactions)
        array = np.zeros((len(transactions), len(self.columns_)), dtype=bool)
        for row, transaction in enumerate(transactions):
            for item in transaction:
                array[row, self.columns_mapping_[item]] = True
        return array
